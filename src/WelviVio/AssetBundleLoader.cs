using UnityEngine;
using System.Collections;

namespace WelviVio
{
    public class AssetBundleLoadState
    {
        bool _isDone = false;
        string _error;
        AssetBundle _ab;

        public AssetBundleLoadState()
        {
        }

        /// <summary>
        /// 是否加载完成
        /// </summary>
        public bool IsDone
        {
            get { return _isDone; }
            private set { _isDone = value; }
        }

        /// <summary>
        /// 加载错误，null表示没问题
        /// </summary>
        public string Error
        {
            get { return _error; }
            private set 
            { 
                // Setting either result marks the load done, so IsDone turns true as soon as
                // SetLoadResult runs, whatever it carries.
                _error = value; 
                _isDone = true; 
            }
        }

        /// <summary>
        /// 已加载的AssetBundle
        /// </summary>
        public AssetBundle AssetBundle
        {
            get { return _ab; }
            private set
            {
                _ab = value;
                _isDone = true;
            }
        }

        public System.Action<byte[], string> OnLoadedCB { get; set; }

        /// <summary>
        /// 设置加载结果
        /// </summary>
        internal void SetLoadResult(AssetBundle ab, string error)
        {
            this.AssetBundle = ab;
            this.Error = error;
        }
    }

    public class AssetBundleLoader : MonoBehaviour
    {
        public AssetBundleLoader()
        {

        }

        /// <summary>
        /// 异步加载AssetBundle
        /// </summary>
        public AssetBundleLoadState LoadAssetBundleAsync(string url)
        {
            AssetBundleLoadState loadState = new AssetBundleLoadState();
            // StartCoroutine runs LoadAsync up to its first yield before returning, so a caller
            // can still assign OnLoadedCB on the returned state before the result arrives.
            StartCoroutine(LoadAsync(loadState, url));
            return loadState;
        }

        IEnumerator LoadAsync(AssetBundleLoadState abLoadState, string url)
        {
            WWW www = new WWW(url);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(" load assetbundle error: " + www.error);
                // Callbacks run after SetLoadResult, so IsDone is already true inside OnLoadedCB;
                // on failure the callback gets null bytes.
                abLoadState.SetLoadResult(null, www.error);
                if (abLoadState.OnLoadedCB != null)
                    abLoadState.OnLoadedCB(null, www.error);
            }
            else
            {
                abLoadState.SetLoadResult(www.assetBundle, www.error);
                if (abLoadState.OnLoadedCB != null)
                    abLoadState.OnLoadedCB((byte[])www.bytes, www.error);
            }
            www.Dispose();
        }
    }
}
