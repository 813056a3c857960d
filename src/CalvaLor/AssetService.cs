/*
 * LoadAsset returns a handle at once and queues a request. Update drains the queue oldest first.
 * FinishRequest opens the bundle on first need, loads the object by the requested type and calls
 * back. Handle disposal reports to OnLoadedAssetDisposed, which keeps each bundle's live-handle
 * count. The UnloadAssetBundle and UnloadAll paths dispose a bundle's whole container and clear
 * its held flag. The entry is re-created by the next load that names it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CalvaLor
{
    /// <summary>
    /// The asset service: loads (bundle, asset) pairs from the bundles AssetBundleManager locates.
    /// Each open bundle has a LoadedAssetContainer of its handles; a bundle is closed when its last
    /// handle is disposed, unless LoadAssetBundle opened it. Loads finish in Update, so this must sit
    /// on an active object that lives across scenes. Initialize() registers it under IAssetService.
    /// </summary>
    public class AssetService : ServiceBehaviour, IAssetService
    {
        /// <summary>
        /// There is one entry per bundle name in _bundles. aliveAssetCount counts the handles that
        /// LoadAsset created and that are not yet disposed. held is set by LoadAssetBundle and
        /// cleared only in UnloadLoadedBundle. assetBundle stays null until something has to read
        /// from the bundle.
        /// </summary>
        private class LoadedBundle
        {
            public string name;
            public AssetBundle assetBundle;
            public LoadedAssetContainer container;
            public int aliveAssetCount;
            public bool held;
        }

        /// <summary>
        /// Several requests can share one LoadedAsset, and each keeps its own type and callback.
        /// </summary>
        private class LoadRequest
        {
            public LoadedAsset loadedAsset;
            public Type assetType;
            public Action<UnityEngine.Object> callback;
        }

        private Dictionary<string, LoadedBundle> _bundles = new Dictionary<string, LoadedBundle>();
        private List<LoadRequest> _requests = new List<LoadRequest>();
        /// <summary>
        /// This is the last scene load that loadLevel started. It is read only by Loading.
        /// </summary>
        private AsyncOperation _levelLoading;

        /// <summary>
        /// Left false, Update finishes one request per frame. When true, Update finishes every
        /// request queued at the start of that frame.
        /// </summary>
        public bool LoadConcurrency { get; set; }

        public bool Loading
        {
            get { return _requests.Count > 0 || (_levelLoading != null && !_levelLoading.isDone); }
        }

        protected override void Initializing()
        {
            // The root path is filled in only when nothing has set it, so a path assigned earlier
            // wins.
            if (string.IsNullOrEmpty(AssetBundleFileLoader.AssetbundleFilesRootPath))
            {
                AssetBundleFileLoader.AssetbundleFilesRootPath = AssetBundleFileLoader.GetFilesRelativePath();
            }
        }

        /// <summary>
        /// Registers itself under IAssetService, like the other services.
        /// </summary>
        protected override IEnumerator BindService()
        {
            Services.AddService<IAssetService>(this);
            yield break;
        }

        /// <summary>
        /// Reads the shipped AssetDatabase.manifest at the bundle root, then the downloaded one.
        /// </summary>
        public void LoadAssetDatabase()
        {
            // The path is built on the root path, so Initializing must have run first. ReadAllText
            // throws when the shipped manifest is missing.
            string path = AssetBundleFileLoader.AssetbundleFilesRootPath + "/" + WelviVio.GameEnvironment.Instance.assetConfigFile;
            TKAssetDatabase.Instance.Load(File.ReadAllText(path));
            TKAssetDatabase.Instance.LoadExternal();
        }

        public LoadedAsset LoadAsset<T>(string assetBundle, string assetName, AssetLoadCallback<T> cb, bool cacheable = false) where T : UnityEngine.Object
        {
            // Both names are passed by ref and may be rewritten here. The lookup, the handle and
            // the callback's name all use the values this call leaves.
            ResourceVariante.CheckAssetVariante(ref assetBundle, ref assetName);
            LoadedBundle loadedBundle = GetLoadedBundle(assetBundle);
            LoadedAsset loadedAsset = loadedBundle.container.GetLoaedAsset(assetName);
            if (loadedAsset != null && !loadedAsset.isAlive)
            {
                // A disposed handle stays in its container; a new one takes its place.
                loadedBundle.container.RemoveLoadedAsset(loadedAsset.AssetName);
                loadedAsset = null;
            }
            // Only a new handle raises aliveAssetCount. For example, two calls for the same live
            // asset give one handle, a count of 1, two queued requests and two callbacks.
            if (loadedAsset == null)
            {
                loadedAsset = loadedBundle.container.NewLoaedAsset(assetBundle, assetName, cacheable);
                loadedAsset.AssetDesc = TKAssetDatabase.Instance.GetAssetDesc(assetBundle, assetName, AssetBundleManager.IsExternalAssetBundle(assetBundle));
                loadedAsset.OnDisposed = OnLoadedAssetDisposed;
                loadedBundle.aliveAssetCount++;
            }

            LoadRequest request = new LoadRequest();
            request.loadedAsset = loadedAsset;
            request.assetType = typeof(T);
            if (cb != null)
            {
                string name = assetName;
                // The callback casts with as, so an object of another type reaches the caller as
                // null.
                request.callback = (UnityEngine.Object asset) => cb(asset as T, name);
            }
            // Nothing is loaded here. The callback fires from Update in a later frame at the
            // earliest, so the handle's Asset is not ready on return.
            _requests.Add(request);
            return loadedAsset;
        }

        public AssetBundleLoadRequest LoadAssetBundle(string assetBundle, AssetLoadCallback<AssetBundle> cb)
        {
            LoadedBundle loadedBundle = GetLoadedBundle(assetBundle);
            // While held is set, the bundle stays open even when its handle count falls to zero.
            loadedBundle.held = true;
            // The bundle is opened synchronously. The callback receives null when the bundle file
            // does not exist.
            AssetBundle ab = OpenAssetBundle(loadedBundle);
            if (cb != null)
            {
                cb(ab, assetBundle);
            }
            return new AssetBundleLoadRequest();
        }

        public void UnloadAssetBundle(string assetBundle)
        {
            LoadedBundle loadedBundle;
            if (_bundles.TryGetValue(assetBundle, out loadedBundle))
            {
                // An unknown name is ignored.
                UnloadLoadedBundle(loadedBundle);
            }
        }

        public void UnloadUnusedLoadedAsset()
        {
            // Disposing the last handle of a bundle removes it from _bundles, so walk a copy.
            List<LoadedBundle> bundles = new List<LoadedBundle>(_bundles.Values);
            for (int i = 0; i < bundles.Count; ++i)
            {
                bundles[i].container.UnloadUnusedAsset();
            }
        }

        /// <summary>
        /// Disposes every handle and closes every bundle, except the shader bundles (under
        /// "shaders/"), and empties the shared asset cache.
        /// </summary>
        public void UnloadAll()
        {
            LoadedAssetContainer.ClearAssetCache();
            List<LoadedBundle> bundles = new List<LoadedBundle>(_bundles.Values);
            for (int i = 0; i < bundles.Count; ++i)
            {
                // For example, "shaders/common" stays open while "prefab/ui/main_panel" is
                // disposed and closed.
                if (!bundles[i].name.StartsWith("shaders/"))
                {
                    UnloadLoadedBundle(bundles[i]);
                }
            }
        }

        /// <summary>
        /// Opens the scene's bundle when there is one, then loads the scene; Loading stays true
        /// until the scene is in.
        /// </summary>
        public void loadLevel(string sceneBundle, string sceneName)
        {
            // A scene bundle opened here is held, so it stays open until UnloadAssetBundle or
            // UnloadAll. Without a bundle, the scene is loaded by name only.
            if (AssetBundleManager.CheckAssetBundleExist(sceneBundle))
            {
                LoadAssetBundle(sceneBundle, null);
            }
            // This replaces any earlier operation, so Loading follows only the newest scene load.
            _levelLoading = SceneManager.LoadSceneAsync(sceneName);
        }

        void Update()
        {
            if (_requests.Count == 0)
                return;
            // For example, with five requests queued and LoadConcurrency off, one finishes this
            // frame and four wait.
            int count = LoadConcurrency ? _requests.Count : 1;
            // The batch is removed from the queue before any callback runs. A request added by a
            // callback therefore waits for the next frame and does not shift this range.
            List<LoadRequest> finished = _requests.GetRange(0, count);
            _requests.RemoveRange(0, count);
            for (int i = 0; i < finished.Count; ++i)
            {
                try
                {
                    FinishRequest(finished[i]);
                }
                catch (Exception e)
                {
                    // A throwing request is logged and dropped, and the rest of the batch still
                    // runs.
                    Debug.LogException(e);
                }
            }
        }

        private void FinishRequest(LoadRequest request)
        {
            LoadedAsset loadedAsset = request.loadedAsset;
            if (!loadedAsset.isAlive)
            {
                // Released before it arrived: nobody is waiting for it any more.
                loadedAsset.IsLoaded = true;
                return;
            }
            if (!loadedAsset.IsLoaded)
            {
                // The cache may already have handed back the object of an earlier handle.
                if (loadedAsset.Asset == null)
                {
                    // LoadFromBundle may return null. IsLoaded is still set, so a later request
                    // for this handle does not retry and also calls back with null.
                    loadedAsset.Asset = LoadFromBundle(loadedAsset, request.assetType);
                }
                loadedAsset.IsLoaded = true;
            }
            UnityEngine.Object asset = loadedAsset.Asset;
            // A cached object of the wrong type is not replaced. The object loaded here goes only
            // to this callback.
            if (asset != null && !request.assetType.IsInstanceOfType(asset))
            {
                // Same name, other kind (a texture's sprite, for instance).
                asset = LoadFromBundle(loadedAsset, request.assetType);
            }
            if (request.callback != null)
            {
                request.callback(asset);
            }
        }

        private UnityEngine.Object LoadFromBundle(LoadedAsset loadedAsset, Type assetType)
        {
            LoadedBundle loadedBundle = GetLoadedBundle(loadedAsset.BundlePath);
            AssetBundle ab = OpenAssetBundle(loadedBundle);
            if (ab == null)
            {
                Diagnostic.Warn("AssetBundle not found: " + loadedAsset.BundlePath);
                return null;
            }
            UnityEngine.Object asset = ab.LoadAsset(loadedAsset.AssetName, assetType);
            if (asset == null)
            {
                Diagnostic.Warn("Asset not found: " + loadedAsset.BundlePath + "|" + loadedAsset.AssetName);
            }
            return asset;
        }

        private LoadedBundle GetLoadedBundle(string assetBundle)
        {
            LoadedBundle loadedBundle;
            if (!_bundles.TryGetValue(assetBundle, out loadedBundle))
            {
                loadedBundle = new LoadedBundle();
                loadedBundle.name = assetBundle;
                loadedBundle.container = new LoadedAssetContainer(assetBundle);
                _bundles.Add(assetBundle, loadedBundle);
            }
            return loadedBundle;
        }

        private AssetBundle OpenAssetBundle(LoadedBundle loadedBundle)
        {
            if (loadedBundle.assetBundle == null)
            {
                // This is null when the file does not exist. It stays null and is tried again on
                // the next open.
                loadedBundle.assetBundle = AssetBundleManager.LoadAssetBundle(loadedBundle.name);
            }
            return loadedBundle.assetBundle;
        }

        private void OnLoadedAssetDisposed(LoadedAsset loadedAsset)
        {
            LoadedBundle loadedBundle;
            // A bundle that was already unloaded has no entry, so there is nothing left to count.
            if (!_bundles.TryGetValue(loadedAsset.BundlePath, out loadedBundle))
                return;
            loadedBundle.aliveAssetCount--;
            if (loadedBundle.aliveAssetCount <= 0 && !loadedBundle.held)
            {
                CloseLoadedBundle(loadedBundle);
            }
        }

        private void UnloadLoadedBundle(LoadedBundle loadedBundle)
        {
            // held is cleared first so that nothing keeps the entry once its handles are disposed.
            // CloseLoadedBundle checks the dictionary and nulls the bundle, so reaching it a
            // second time does no harm.
            loadedBundle.held = false;
            loadedBundle.container.Dispose();
            CloseLoadedBundle(loadedBundle);
        }

        private void CloseLoadedBundle(LoadedBundle loadedBundle)
        {
            LoadedBundle current;
            // The entry is removed only if it is this same object. A newer entry that
            // GetLoadedBundle made under the same name is left alone.
            if (_bundles.TryGetValue(loadedBundle.name, out current) && current == loadedBundle)
            {
                _bundles.Remove(loadedBundle.name);
            }
            if (loadedBundle.assetBundle != null)
            {
                // Unload(false) frees the bundle but leaves the objects already loaded from it in
                // memory.
                loadedBundle.assetBundle.Unload(false);
            }
            loadedBundle.assetBundle = null;
        }
    }
}
