namespace CalvaLor
{
    public static class ResourceUtil
    {
        /// <summary>
        /// Loads through the registered IAssetService and retains the handle for the owner: it is
        /// released when the owner disposes its release list. Without an owner the handle stays
        /// retained for good.
        /// </summary>
        public static LoadedAsset LoadAssetToReleaseList<T>(string assetBundle, string assetName, AssetLoadCallback<T> cb = null, IReleaseList owner = null) where T : UnityEngine.Object
        {
            IAssetService assetService = Services.GetService<IAssetService>();
            LoadedAsset loadedAsset = assetService.LoadAsset<T>(assetBundle, assetName, cb);
            loadedAsset.Retain();
            if (owner != null)
            {
                owner.addToReleaseList(loadedAsset);
            }
            return loadedAsset;
        }
    }
}
