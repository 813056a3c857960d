/*
 * Base cache of reference-counted objects. Each object added is retained once and kept in
 * cachePool. When the pool grows past Capacity, CheckCapacity releases and removes entries chosen
 * by findOldestIndex until it fits. Subclasses change the eviction rule by overriding isCacheFull
 * and findOldestIndex.
 */
using System.Collections.Generic;

namespace CalvaLor
{
    public class ObjectCache
    {

        /// <summary>
        /// Static switch shared by every cache instance. When it is false, the next AddToCache call
        /// on a cache empties that cache instead of adding.
        /// </summary>
        public static bool Cacheable = true;

        public int Capacity { get; set; }

        protected List<IRefCounter> cachePool = new List<IRefCounter>(50);

        public ObjectCache()
        {
            Capacity = 50;
        }

        /// <summary>
        /// 添加到缓存
        /// </summary>
        public virtual void AddToCache(IRefCounter obj)
        {
            if (Cacheable)
            {
                // The lookup uses reference equality, so an object already pooled is neither
                // retained again nor duplicated.
                IRefCounter ca = cachePool.Find(item => item == obj);
                if (ca == null)
                {
                    obj.Retain();
                    cachePool.Add(obj);
                    CheckCapacity();
                }
            }
            else
            {
                // The passed object is not retained or stored in this branch. Only what was
                // already pooled is released.
                if (cachePool.Count > 0)
                {
                    for (int i = 0; i < cachePool.Count; i++)
                    {
                        cachePool[i].Release();
                    }
                    cachePool.Clear();
                }
            }
        }


        public virtual void CheckCapacity()
        {
            // With the base rules, adding the 51st object to a pool of Capacity 50 evicts index 0,
            // the earliest added, which leaves 50.
            while (isCacheFull())
            {
                int index = findOldestIndex();
                if (index >= 0 && index < cachePool.Count && cachePool[index] != null)
                {
                    cachePool[index].Release();
                    cachePool.RemoveAt(index);
                }
            }
        }

        public virtual bool isCacheFull()
        {
            return cachePool.Count > Capacity;
        }

        /// <summary>
        /// Returns the first slot, so the base cache evicts in insertion order.
        /// </summary>
        public virtual int findOldestIndex() { return 0; }
    }
}
