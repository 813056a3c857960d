using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// What IAssetService.LoadAssetBundle hands back; it can be yielded in a coroutine until the
    /// bundle is open. AssetBundle stays null when the bundle is missing.
    /// </summary>
    public class AssetBundleLoadRequest : AssetBundleLoadOperation
    {
        private bool _isDone;

        public string AssetBundleName { get; private set; }
        public AssetBundle AssetBundle { get; private set; }

        public AssetBundleLoadRequest(string assetBundleName)
        {
            AssetBundleName = assetBundleName;
        }

        internal void SetLoaded(AssetBundle assetBundle)
        {
            AssetBundle = assetBundle;
            _isDone = true;
        }

        public override bool Update()
        {
            return !_isDone;
        }

        public override bool IsDone()
        {
            return _isDone;
        }
    }
}
