using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// A component told when an object pool allocates it, hands it out and takes it back.
    /// </summary>
    public interface IPoolable
    {
        /// <summary>
        /// Frame of the last release.
        /// </summary>
        int ReleaseFrame { get; }

        void OnPooledAlloc(Component spawner);

        void OnPooledGet();

        void OnPooledRelease();
    }
}
