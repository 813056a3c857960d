/*
 * Manages an IReleaseList's list of objects to release later. Objects are added and removed
 * without any change to their counts, and DisposeReleaseList releases them all in one step, as
 * TKBehaviour.OnDestroy does.
 */
using System.Collections.Generic;

namespace CalvaLor
{
    public static class ExtendReleaseList
    {
        /// <summary>
        /// 添加到自动释放队列
        /// </summary>
        public static void addToReleaseList(this IReleaseList t, IRefCounter obj)
        {
            if (t.AutoReleaseList == null)
            {
                // The list is created lazily on first add, so holders that never add anything keep
                // a null list.
                t.AutoReleaseList = new List<IRefCounter>();
            }
            // Duplicates are allowed, and an object added twice is released twice.
            t.AutoReleaseList.Add(obj);
        }

        /// <summary>
        /// 从自动释放队列移除
        /// </summary>
        public static void removeFromReleaseList(this IReleaseList t, IRefCounter obj)
        {
            if (t.AutoReleaseList != null)
            {
                // Removes only the first matching entry and does not release it.
                t.AutoReleaseList.Remove(obj);
            }
        }

        /// <summary>
        /// 执行自动释放列表的release方法
        /// </summary>
        public static void DisposeReleaseList(this IReleaseList t)
        {
            if (t.AutoReleaseList != null)
            {
                // Walks from the end, so objects are released in reverse order of addition. Null
                // slots are skipped.
                for (int i = t.AutoReleaseList.Count - 1; i >= 0; i--)
                {
                    if (t.AutoReleaseList[i] != null)
                    {
                        t.AutoReleaseList[i].Release();
                    }
                }
                // Cleared after releasing, so a second call does nothing.
                t.AutoReleaseList.Clear();
            }
        }
    }
}
