using System.IO;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Where bundles live. A bundle is named by its path, e.g. "prefab/ui/main_panel": a bundle that
    /// the downloaded manifest lists is read from EXTERNAL_FOLDER, any other from
    /// AssetBundleFileLoader.AssetbundleFilesRootPath (the shipped bundles), as that path below it.
    /// </summary>
    public static class AssetBundleManager
    {
        /// <summary>
        /// The folder of downloaded bundles, beside the downloaded AssetDatabase.manifest.
        /// </summary>
        public static string EXTERNAL_FOLDER
        {
            get { return WelviVio.GameEnvironment.AssetRootPath + CalvaLorConfig.Instance.AssetBundlesFolder() + "/"; }
        }

        public static bool IsExternalAssetBundle(string assetBundle)
        {
            return TKAssetDatabase.Instance.GetAssetbundleDesc(assetBundle, true) != null;
        }

        static string GetAssetBundlePath(string assetBundle)
        {
            if (IsExternalAssetBundle(assetBundle))
            {
                return EXTERNAL_FOLDER + assetBundle;
            }
            return AssetBundleFileLoader.AssetbundleFilesRootPath + "/" + assetBundle;
        }

        public static bool CheckAssetBundleExist(string assetBundle)
        {
            return Directory.Exists(GetAssetBundlePath(assetBundle));
        }

        /// <summary>
        /// Opens the bundle, checked against the manifest's CRC; null when it does not exist.
        /// </summary>
        public static AssetBundle LoadAssetBundle(string assetBundle)
        {
            if (!CheckAssetBundleExist(assetBundle))
            {
                return null;
            }
            bool external = IsExternalAssetBundle(assetBundle);
            return AssetBundle.LoadFromFile(GetAssetBundlePath(assetBundle), TKAssetDatabase.Instance.GetAssetBundleCRC(assetBundle, external));
        }
    }
}
