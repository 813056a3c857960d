using System;

namespace CalvaLor
{
    /// <summary>
    /// The handle of one asset of one bundle, shared by everyone who loads the same pair. It holds the
    /// asset strongly until it is disposed, which happens when the last Release brings RefCount back
    /// to zero (or when the asset service unloads it); after that only assetWeakRef points at the
    /// object, so the cache can hand it back to a later load.
    /// </summary>
    public class LoadedAsset : IRefCounter
    {
        public string AssetName { get; private set; }
        public string BundlePath { get; private set; }
        public bool cacheable;
        public WeakReference assetWeakRef;
        public TKAssetDesc AssetDesc { get; set; }
        public float visitTime { get; set; }
        public int RefCount { get; set; }

        /// <summary>
        /// True once the load has finished, whether or not the asset was found.
        /// </summary>
        public bool IsLoaded { get; internal set; }

        /// <summary>
        /// False once disposed; a disposed handle is not reused by later loads.
        /// </summary>
        public bool isAlive { get; private set; }

        /// <summary>
        /// Set by the asset service that made this handle, so it can close the bundle when its last
        /// asset goes.
        /// </summary>
        internal Action<LoadedAsset> OnDisposed;

        private UnityEngine.Object _asset;

        public UnityEngine.Object Asset
        {
            get { return _asset; }
            set
            {
                _asset = value;
                if (value != null)
                {
                    assetWeakRef = new WeakReference(value);
                }
            }
        }

        public LoadedAsset(string assetBundle, string assetName, bool cacheable)
        {
            BundlePath = assetBundle;
            AssetName = assetName;
            this.cacheable = cacheable;
            isAlive = true;
        }

        /// <summary>
        /// Drops the strong reference; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!isAlive)
                return;
            isAlive = false;
            _asset = null;
            if (OnDisposed != null)
            {
                OnDisposed(this);
            }
        }
    }
}
