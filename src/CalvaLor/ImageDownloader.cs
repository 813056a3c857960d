/*
 * Loads images by URL from any downloader's memory cache, from a file in this downloader's
 * directory, or from the network, and hands each result to every callback queued for that URL.
 * _pendingTasks holds those callbacks. A finished load runs them only if the URL's entry still
 * exists, then removes the entry, so an UnLoad before completion drops the result. Downloaded
 * bytes are written under a hashed file name and copied over matching files of other downloaders
 * found through the registered DownloadService.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace CalvaLor {
public class ImageDownloader
{
	MonoBehaviour _behaviour;
	int _maxCaches;

	static MD5 _md5Hash;

	Dictionary<string, List<System.Action<string, UnityEngine.Object>>> _pendingTasks
		= new Dictionary<string, List<System.Action<string, UnityEngine.Object>>>();

	/// <summary>
	/// Memory cache per URL; it is filled only when a load asks for cacheInMemory and produced a
	/// non-null object.
	/// </summary>
	Dictionary<string, UnityEngine.Object> _WWWCaches = new Dictionary<string, UnityEngine.Object>();
	Dictionary<string,string> _url_md5_dict =  new Dictionary<string, string>();

	public ImageDownloader(string cachePath, MonoBehaviour behaviour, int maxCaches)
	{
		this.CachePath = cachePath;
		this._behaviour = behaviour;
		this._maxCaches = maxCaches;
		if (_md5Hash == null)
		{
			_md5Hash = MD5.Create();
		}
	}
	
	public string CachePath { get; set; }
	public void LoadFromCacheOrDownload(string url, bool cacheInMemory, System.Action<string, UnityEngine.Object> callback,bool isAgainLoad = false)
	{
		if (string.IsNullOrEmpty(url)) {
			return;
		}
		// Another load is already in flight, so this callback joins its list. On a memory hit
		// elsewhere this callback is called right away, and because it also stays in the list it
		// runs again when the in-flight load finishes.
		if (_pendingTasks.ContainsKey(url))
		{
			AddToPendingTask(url, callback);
			//如果其他下载器中已经有缓存将此图片执行回调
			ImageDownloader memDLoader = CheckInMemory(url);
			if (memDLoader != null && callback != null)
			{
				callback(url,memDLoader._WWWCaches[url]);
			}
			return;
		}
		else
		{
			AddToPendingTask(url, callback);
			//如果其他下载器中有缓存则读出并执行回调否则 重新下载或从本地乡此加载
			ImageDownloader memDLoader = CheckInMemory(url);		
			if (memDLoader != null)
			{
				// DoCallback runs the whole list for the URL. When isAgainLoad is set, the entry
				// is kept and a fresh download runs, so those callbacks fire a second time with
				// the new image; otherwise the entry is removed here.
				DoCallback(url,memDLoader._WWWCaches[url]);
				if(isAgainLoad)
					_behaviour.StartCoroutine(Download(url, cacheInMemory));
				else
					UnLoad(url);
			}
			else if(!isAgainLoad && CheckInCache(url))
			{
				_behaviour.StartCoroutine(LoadFromCache(url, cacheInMemory));
			}
			else
			{
				_behaviour.StartCoroutine(Download(url, cacheInMemory));
			}
		}
	}

	// Add one callback to the pending tasks Dictionary
	void AddToPendingTask(string url,System.Action<string, UnityEngine.Object> callback)
	{
		if (!_pendingTasks.ContainsKey(url))
		{
			_pendingTasks.Add(url, new List<System.Action<string, UnityEngine.Object>>());
		}
		_pendingTasks[url].Add(callback);
	}

	// Remove one callback from the pending tasks Dictionary
	void RemoveFromPendingTask(string url,System.Action<string, UnityEngine.Object> callback)
	{
		if (_pendingTasks.ContainsKey(url))
		{
			_pendingTasks[url].Remove(callback);
		}
	}
	
	//执行回调
	void DoCallback(string url,UnityEngine.Object obj)
	{
		// The indexer throws if the URL has no entry; both callers reach this only after adding
		// the entry or checking that it exists.
		List<System.Action<string,UnityEngine.Object>> callbacks =_pendingTasks[url];
		for(int index =0 ;index<callbacks.Count;++index)
		{
			System.Action<string,UnityEngine.Object> task = callbacks[index];
			if(task !=null)
				task(url,obj);
		}
	}

	//检查图片是否缓存
	ImageDownloader CheckInMemory(string url)
	{
		ImageDownloader memDLoader = null;
		DownloadService dServices = Services.GetService<DownloadService>();
		if(dServices != null )
		{
			// Scans every registered downloader, including this one; if several hold the URL, the
			// last one visited is returned.
			foreach (ImageDownloader imgD in dServices.GetDownloaderDic().Values)
			{
				if (imgD != null && imgD._WWWCaches.ContainsKey(url))
				{
					UnityEngine.Object img = imgD._WWWCaches[url];
					if (img != null)
					{
						memDLoader = imgD;
					}
				}
			}
		}
		
		return memDLoader;
	}
	public bool CheckInCache(string url)
	{
		bool isInCache = false;
		try
		{
			isInCache = File.Exists(GetLocalPath(url));
		}
		catch(Exception)
		{
			Diagnostic.Warn("ImageDownloadService", "CheckInCache {0} error",url);
		}
		return isInCache;
	}
	//获取图片本地路径
	public string GetLocalPath(string url)
	{
		// CachePath must end with a separator; DownloadService supplies one ending in "/".
		return CachePath + GetUrlMD5(url);
	}
	string GetUrlMD5(string url)
	{
		string result;
		if(_url_md5_dict.TryGetValue(url,out result))
		{
			return result;
		}
		
		// Hashes the URL's UTF-8 bytes, then hashes that 16-byte digest again; the second digest
		// becomes 32 uppercase hex characters through "X2", and the result is memoized per
		// instance.
		byte[] data = _md5Hash.ComputeHash(Encoding.UTF8.GetBytes(url));
		byte []Value = _md5Hash.ComputeHash(data);
		StringBuilder sBuilder = new StringBuilder();      
		for (int i = 0; i < Value.Length; i++)
		{          
			sBuilder.Append(Value[i].ToString("X2"));
		}

		result = sBuilder.ToString();		
		_url_md5_dict.Add(url,result);
		return result;
	}
	//下载图片
	IEnumerator Download(string url, bool cacheInMemory)
	{
		WWW www = new WWW(url);
		yield return www;
		// If UnLoad removed the entry while the request ran, the result is neither saved, cached
		// nor delivered.
		if (_pendingTasks.ContainsKey(url))
		{
			UnityEngine.Object wwwObj = null;
			if (www.error == null)
			{
				//下载完成不包含错误
				if (IsGIFFormat(www))
				{
					int sizeX, sizeY, gifLoopCount;
					// Only the first GIF frame is kept, and it is re-encoded as PNG before saving,
					// so the cached file is no longer a GIF.
					var suc = UniGif.GetTextureList(www.bytes,out sizeX,out sizeY,out gifLoopCount,
						FilterMode.Point,TextureWrapMode.Clamp,false);
					if (suc.Count >0)
					{
						wwwObj = suc[0].texture2d;
						if (wwwObj != null)
							SaveImageData(url, suc[0].texture2d.EncodeToPNG());
					}
				}
				else
				{
					wwwObj = GetWWWObject(www);
					// The raw bytes are saved even when no texture could be made from them, and
					// the callbacks below also run on failure, receiving null.
					SaveImageData(url, www.bytes);
				}
				if(cacheInMemory && wwwObj != null)
				{
					_WWWCaches[url] = wwwObj;
				}	
			}
			else
			{
				Diagnostic.Log("ImageLoader Download fail url={0}, error={1}", url, www.error);
			}
			DoCallback(url,wwwObj);
			www.Dispose();
			www = null;
			wwwObj = null;
			UnLoad(url);
		}
		// www is set to null inside the branch above, so this only disposes requests whose entry
		// was already gone.
		if (www != null)
			www.Dispose();
	}

	UnityEngine.Object GetWWWObject(WWW www)
	{
		if(www.texture != null)
		{
			return www.texture;
		}
		return null;
	}
	
	//保存图片到本地路径
	void SaveImageData(string url, byte[] data)
	{
		try
		{
			//1保存当前
			File.WriteAllBytes(GetLocalPath(url), data);
			//2更新其他包含当前
			UpdateImageData(url, data);
		}
		catch(Exception)
		{
			Diagnostic.Warn("ImageDownloadService", "SaveImageData {0} error", url);
		}
	}

	void UpdateImageData(string url, byte[] data)
	{
		DownloadService dServices = Services.GetService<DownloadService>();
		if(dServices != null )
		{
			foreach (ImageDownloader imgD in dServices.GetDownloaderDic().Values)
			{
				// Only peers with a different directory that already hold a file for this URL are
				// overwritten; their memory entry is dropped so that a later load reads the new
				// file.
				if(imgD !=null &&imgD.CachePath != this.CachePath)
				{
					if(imgD.CheckInCache(url))
					{
						try
						{
							File.WriteAllBytes(imgD.GetLocalPath(url), data);
							if(imgD._WWWCaches.ContainsKey(url))
								imgD._WWWCaches.Remove(url);
							
						}
						catch(Exception)
						{
							Diagnostic.Warn("ImageDownloadService", "UpdateImageData {0} error", url);
						}
					}
				}
			}
		}
	}
	
	public void CheckCachedImages()
	{
		DirectoryInfo dirInfo = new DirectoryInfo(CachePath);
		FileInfo[] files = dirInfo.GetFiles();
		int count = files.Length;
		// Example: with _maxCaches 100 and 130 files, sorting newest first by creation time puts
		// the 30 oldest at indices 100 to 129, and those are deleted.
		if (files != null && count > _maxCaches)
		{
			Array.Sort(files, delegate(FileInfo x, FileInfo y)
			           {
				return y.CreationTime.CompareTo(x.CreationTime);
			}
			           );

			for (int i = _maxCaches; i < count; i++)
			{
				files[i].Delete();
			}
		}
	}
	//检查是否GIF
	bool IsGIFFormat(WWW www)
	{
		var data = www.bytes;
		if (data.Length > 3)
		{
			if (data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
			{
				return true;
			}
		}
		return false;
	}

	//加载磁盘中图片
	IEnumerator LoadFromCache(string url, bool cacheInMemory)
	{
		Diagnostic.Log("ImageLoader LoadFromCache url={0}", url);
		// Reads the cached file through WWW with a file URL; unlike Download, nothing is written
		// back to disk.
		string filePath = "file:///" + GetLocalPath(url);
		WWW www = new WWW(filePath);
		yield return www;
		if (_pendingTasks.ContainsKey(url))
		{
			UnityEngine.Object wwwObj = null;
			if (www.error == null)
			{
				Diagnostic.Log("ImageLoader LoadFromCache success url={0}", url);
				if (IsGIFFormat(www))
				{
					int sizeX, sizeY, gifLoopCount;
					var suc = UniGif.GetTextureList(www.bytes,out sizeX,out sizeY,out gifLoopCount,
					                                FilterMode.Point,TextureWrapMode.Clamp,false);
					if (suc.Count >0)
					{
						wwwObj = suc[0].texture2d;
					}
				}
				else 
				{
					wwwObj = GetWWWObject(www);
				}
				if (wwwObj != null && cacheInMemory)
				{
					_WWWCaches[url] = wwwObj;
				}
				
			}
			else
			{
				Diagnostic.Log("ImageLoader LoadFromCache fail url={0}, error={1}", url, www.error);
			}
			DoCallback(url,wwwObj);
			www.Dispose();
			www = null;
			UnLoad(url);
		}
		if (www != null)
			www.Dispose();
	}

	public void UnLoad(string url)
	{
		if (_pendingTasks.ContainsKey(url))
		{
			_pendingTasks.Remove(url);
		}
	}
	/// <summary>
	/// Removes one callback but keeps the URL's entry, even when it is empty, so the load still
	/// completes and caches its result.
	/// </summary>
	public void UnLoad(string url,System.Action<string, UnityEngine.Object> callback)
	{
		RemoveFromPendingTask(url,callback);
	}
	/// <summary>
	/// When built by DownloadService, _behaviour is that shared service, so StopAllCoroutines also
	/// halts loads started by the other downloaders.
	/// </summary>
	public void Destroy()
	{
		this._pendingTasks.Clear();
		foreach (var item in this._WWWCaches.Values)
		{
			if(item != null)
				UnityEngine.Object.Destroy(item);
		}
		this._WWWCaches.Clear();
		if (this._behaviour != null)
			this._behaviour.StopAllCoroutines();

	}
	/// <summary>
	/// 清除内存中缓存
	/// </summary>
	public void ClearMemoryCache()
	{
		if(this._WWWCaches != null){
			Diagnostic.Log ("ImageDownloader.ClearMemoryCache： "+this._WWWCaches.Count);
			this._WWWCaches.Clear();
		}
	}
}
}
