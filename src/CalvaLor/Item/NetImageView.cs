/*
 * Shows an image fetched by URL in the Image component of ImageGo. Load records the URL, cache
 * choice and callback, detaches the view from its previous URL's request on the downloader that
 * served it, and asks an ImageDownloader for the new URL. The downloader later calls
 * OnImageDownloaded, which builds a sprite from the texture, sets the failure flag, calls the
 * callback at most once and marks the load finished. Awake keeps the Image's starting sprite so a
 * later Load can restore it, and OnDestroy detaches from the pending request.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

namespace CalvaLor.Item
{
	public class NetImageView :TKUIBehaviour {

		/// <summary>
		/// Set false at the start of each Load and true at the end of OnImageDownloaded, whether
		/// the download succeeded or failed.
		/// </summary>
		private bool _IsLoaded = false; //加载完成
        /// <summary>
        /// Changed only in OnImageDownloaded; Load does not clear it, so LoadFailed reports the
        /// previous result until the new request answers.
        /// </summary>
        private bool _loadFailed = false;
        private Action<NetImageView,bool> _onLoadedCallback; //加载成功
        /// <summary>
        /// Cache settings of the downloader used by the latest Load; the next Load and OnDestroy
        /// use it to reach that same downloader when detaching.
        /// </summary>
        DownloadCacheInfo _cacheInfo;
        /// <summary>
        /// Sprite this view created, kept so it can be destroyed when the next download replaces
        /// it.
        /// </summary>
        Sprite _loadedSprite;

		[UIObject("image")]
		public GameObject ImageGo{ get; set;}

		private string DownloadUrl{ get; set;}

		private bool CacheInMemory{ get; set;}

		/// <summary>
		/// 判断加载是否完成
		/// </summary>
		public bool IsLoaded
		{
			get{
				return this._IsLoaded;
			}
		}
		
		/// <summary>
		/// 判断图片是否加载失败
		/// </summary>
		public bool LoadFailed
		{
			get{
				return this._loadFailed;
			}
		}

        protected override void Awake()
        {
            base.Awake();

            SaveDefaultImageSprite();
        }

        private Sprite defaultImgSprite;
        /// <summary>
        /// Captures whatever sprite the Image holds at call time, so calling it after a download
        /// would make the downloaded sprite the one ReSetDefaultImage restores.
        /// </summary>
        public void SaveDefaultImageSprite()
        {
            if (ImageGo != null && ImageGo.GetComponent<Image>() != null)
            {
                defaultImgSprite = ImageGo.GetComponent<Image>().sprite;
            }
        }

        // 关闭UI前重置图片为默认图片
        private void ReSetDefaultImage()
        {
            if (ImageGo != null)
            {
                Image targetImg = ImageGo.GetComponent<Image>();
                if ((targetImg != null)&&(defaultImgSprite!= null))
                {
                    targetImg.sprite = defaultImgSprite;
                }
            }
        }

		public void Load(string url,bool cacheInMemory, bool needHideImage = false,bool isAgainLoad=false, Action<NetImageView,bool> onLoadedCallback = null,bool needResetDefaultImg = false)
		{
			this._IsLoaded = false;

			if (this.ImageGo == null)
			{
				this.InitObjectProperty();
			}

			// The image stays hidden until a successful download reactivates it; after a failure
			// it remains hidden.
			if (this.ImageGo && needHideImage)
			{
				this.ImageGo.SetActive(false);
			}

            if (needResetDefaultImg)
            {
                ReSetDefaultImage();
            }

			// The previous URL's request, if still in flight, no longer reaches this view.
			ImageDownloader prevLoader = DownloadUrl != null ? Services.GetService<DownloadService>().GetDownloader(_cacheInfo) : null;
			if (prevLoader != null) prevLoader.UnLoad(DownloadUrl, OnImageDownloaded);
			// These are overwritten only after the detach above, which needs the old URL and the
			// old _cacheInfo.
			this.DownloadUrl = url;
			this.CacheInMemory=cacheInMemory;
            this._onLoadedCallback = onLoadedCallback;
            //取一个默认的图片缓存
            DownloadService ser = Services.GetService<DownloadService>();
            ImageDownloader imgDownLoader = ser.GetDownloader(CalvaLorConfig.Instance.GetDefautCacheInfo());
            _cacheInfo = CalvaLorConfig.Instance.GetDefautCacheInfo();
            // With no downloader nothing is requested, so IsLoaded stays false and the callback is
            // not called.
            if (imgDownLoader != null)
            {
                imgDownLoader.LoadFromCacheOrDownload(DownloadUrl, CacheInMemory, this.OnImageDownloaded, isAgainLoad);
            }
		}

        /// <summary>
        /// Same steps as the other overload, but the caller picks the downloader through cacheInfo,
        /// which is also kept for later detaching.
        /// </summary>
        public void Load(string url, bool cacheInMemory,DownloadCacheInfo cacheInfo, bool needHideImage = false,bool isAgainLoad=false , Action<NetImageView, bool> onLoadedCallback = null, bool needResetDefaultImg = false)
        {
            this._IsLoaded = false;

            if (this.ImageGo == null)
            {
                this.InitObjectProperty();
            }

            if (this.ImageGo && needHideImage)
            {
                this.ImageGo.SetActive(false);
            }

            if (needResetDefaultImg)
            {
                ReSetDefaultImage();
            }

            // The previous URL's request, if still in flight, no longer reaches this view.
            ImageDownloader prevLoader = DownloadUrl != null ? Services.GetService<DownloadService>().GetDownloader(_cacheInfo) : null;
            if (prevLoader != null) prevLoader.UnLoad(DownloadUrl, OnImageDownloaded);
            this.DownloadUrl = url;
            this.CacheInMemory = cacheInMemory;
            this._onLoadedCallback = onLoadedCallback;
            DownloadService ser = Services.GetService<DownloadService>();
            ImageDownloader imgDownLoader = ser.GetDownloader(cacheInfo);
            _cacheInfo = cacheInfo;
            if (imgDownLoader != null)
            {
                imgDownLoader.LoadFromCacheOrDownload(DownloadUrl, CacheInMemory, this.OnImageDownloaded, isAgainLoad);
            }
        }

        void OnImageDownloaded(string url, UnityEngine.Object obj)
        {			
			// Success needs both a non-null object and an ImageGo; a non-null object with no
			// ImageGo leaves _loadFailed as it was.
			if (obj != null && this.ImageGo != null)
			{
				this.ImageGo.SetActive (true);

				Image image = this.ImageGo.GetComponent<Image>();
				if (image != null)
				{
                    Texture2D texture=(obj as Texture2D);
                    // Builds a full-texture sprite with a centred pivot; obj must be a Texture2D. The
                    // sprite built by the previous load is destroyed.
                    if (_loadedSprite != null) Destroy(_loadedSprite);
                    image.sprite = _loadedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				}

				//加载图片完成 判断加载是否完成
				_loadFailed = false;
			}

			if (obj == null)
			{
				Diagnostic.Log("failed to download net image: " + url);
				_loadFailed = true;
			}

			if (_onLoadedCallback != null)
            {
				if(_loadFailed)
				{
					_onLoadedCallback (this,false);
				}
				else
				{
					_onLoadedCallback (this,true);
				}
				
                _onLoadedCallback = null;
            }
			// Set after the callback runs, so IsLoaded still reads false inside the callback.
			_IsLoaded = true;
        }

        protected override void OnDestroy()
        {
            DownloadService ser = Services.GetService<DownloadService>();
            if (ser != null)
            {
                ImageDownloader imgDownLoader = ser.GetDownloader(_cacheInfo);
                if (imgDownLoader != null&&DownloadUrl!=null)
                {
                    // Detaches this view's handler from the request for the current URL, as Load
                    // does before switching URLs.
                    imgDownLoader.UnLoad(DownloadUrl, OnImageDownloaded);
                }
            }

            base.OnDestroy();
        }

	}		

}
