using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Loads assets of bundles. Loads finish on a later frame, on the main thread; every load of
    /// the same (bundle, asset) pair shares one LoadedAsset, which callers Retain and Release.
    /// </summary>
    public interface IAssetService : IService
    {
        /// <summary>
        /// True: every waiting load finishes on the next frame; false: one load a frame.
        /// </summary>
        bool LoadConcurrency { get; set; }

        /// <summary>
        /// True while an asset load or a level load is unfinished.
        /// </summary>
        bool Loading { get; }

        /// <summary>
        /// The asset is looked up by its exact name, then case-insensitively. cb gets null when the
        /// bundle or the asset is missing, and is not called if the handle was disposed before the
        /// load finished. A cacheable asset is also held by the shared asset cache.
        /// </summary>
        LoadedAsset LoadAsset<T>(string assetBundle, string assetName, AssetLoadCallback<T> cb, bool cacheable = false) where T : UnityEngine.Object;

        /// <summary>
        /// Opens the bundle and keeps it open until UnloadAssetBundle.
        /// </summary>
        AssetBundleLoadRequest LoadAssetBundle(string assetBundle, AssetLoadCallback<AssetBundle> cb);

        /// <summary>
        /// Disposes every asset of the bundle and closes it.
        /// </summary>
        void UnloadAssetBundle(string assetBundle);

        /// <summary>
        /// Disposes the loaded assets that nobody holds (RefCount 0).
        /// </summary>
        void UnloadUnusedLoadedAsset();

        void loadLevel(string sceneBundle, string sceneName);
    }
}
