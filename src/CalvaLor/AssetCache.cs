/*
 * Caches loaded assets with reference counts, capped both by entry count and by the summed
 * MemorySize of their descriptors, and evicts the entry with the oldest visitTime first. Evicted
 * assets are released but kept in a recycle list. A later AddAssetToCache for the same asset name
 * and bundle path can then take back the Unity object through its weak reference, if that object
 * is still alive.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CalvaLor
{
    public class AssetCache : ObjectCache
    {
        public int MemCapacity { get; set; }
        /// <summary>
        /// Holds evicted assets. Entries leave this list only when AddAssetToCache finds a match,
        /// and ClearCache does not touch it.
        /// </summary>
        protected List<LoadedAsset> recyceList = new List<LoadedAsset>();

        public AssetCache()
        {
            Capacity = 40;
            // Compared against the summed MemorySize of cached descriptors in isCacheFull.
            MemCapacity = 20971520;
        }

        /// <summary>
        /// Looks for a recycled entry with the same AssetName and BundlePath. If one is found, it
        /// is removed from the recycle list whether or not its object survived, and the new asset
        /// goes through the normal AddToCache path.
        /// </summary>
        public void AddAssetToCache(LoadedAsset asset)
        {
            LoadedAsset ra = recyceList.Find(a =>
            {
                return a.AssetName == asset.AssetName && a.BundlePath == asset.BundlePath;
            });
            if (ra != null)
            {
                if (ra.assetWeakRef != null)
                {
                    UnityEngine.Object obj = (UnityEngine.Object)ra.assetWeakRef.Target;
                    // Both checks are needed: the weak reference can be alive while the Unity
                    // object compares equal to null, as it does for a destroyed Unity object.
                    if (ra.assetWeakRef.IsAlive && obj != null)
                    {
                        asset.Asset = obj;
                    }
                }
                recyceList.Remove(ra);
            }
                
            AddToCache(asset);
        }

        public override void AddToCache(IRefCounter obj)
        {
            if (obj != null)
            {
                LoadedAsset la = obj as LoadedAsset;
                if (la != null)
                {
                    // The visit time is stamped even for non-cacheable assets, so their age is
                    // current if they are cached later.
                    la.visitTime = Time.realtimeSinceStartup;
                }
                // Only cacheable LoadedAsset instances reach the base cache. Any other IRefCounter
                // is silently ignored here, which lets CheckCapacity cast pool entries to
                // LoadedAsset.
                if (la != null && la.cacheable)
                {
                    base.AddToCache(obj);
                }
            }
        }

        /// <summary>
        /// Adds up AssetDesc.MemorySize over the pool, skipping null entries and entries with no
        /// descriptor. It is recomputed on every call rather than kept as a running total.
        /// </summary>
        public int getTotalAssetMem()
        {
            int mem = 0;
            for (int i = 0; i < cachePool.Count; i++)
            {
                if (cachePool[i] != null)
                {
                    LoadedAsset la = cachePool[i] as LoadedAsset;
                    if (la != null)
                    {
                        var obj = la.AssetDesc;
                        if (obj != null)
                        {
                            int m = obj.MemorySize;
                            mem += m;
                        }
                    }
                }
            }

            return mem;
        }

        public override bool isCacheFull()
        {
            int totalMem = getTotalAssetMem();

            // 缓存满的条件是当前缓存资源大小 或 缓存资源数量 大于默认值
            return totalMem > MemCapacity || base.isCacheFull();
        }

        /// <summary>
        /// Each pass evicts one asset until both limits are met. The asset is put in the recycle
        /// list before its Release, so its weak reference can still be tried later.
        /// </summary>
        public override void CheckCapacity()
        {
            while (isCacheFull())
            {
                int index = findOldestIndex();
                if (index >= 0 && index < cachePool.Count && cachePool[index] != null)
                {
                    recyceList.Add((LoadedAsset)cachePool[index]);
                    cachePool[index].Release();
                    cachePool.RemoveAt(index);
                }
            }
        }

        public override int findOldestIndex()
        {
            // Starts from the current time, so only an entry visited strictly earlier can be
            // chosen. When none is, the result stays 0, the first pool slot.
            float age = Time.realtimeSinceStartup;
            int index = 0;
            for (int i = 0; i < cachePool.Count; i++)
            {
                if (cachePool[i] != null)
                {
                    LoadedAsset la = cachePool[i] as LoadedAsset;
                    if (la != null)
                    {
                        if (age > la.visitTime)
                        {
                            age = la.visitTime;
                            index = i;
                        }
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Releases every cached LoadedAsset once and empties the pool. The recycle list is left as
        /// it is.
        /// </summary>
        public void ClearCache()
        {
            for (int i = 0; i < cachePool.Count; i++)
            {
                if (cachePool[i] != null)
                {
                    LoadedAsset lr = cachePool[i] as LoadedAsset;
                    if (lr != null)
                    {
                        lr.Release();
                    }
                }
            }
            cachePool.Clear();
        }
    }
}
