/*
 * One page of a paged list: it keeps a pool of item objects made from a prefab under its own
 * transform, grows the pool to the requested count, and switches items on or off to match.
 * UpdateAllItems then hands each active item to the update callback with its page index and slot
 * index. The page-in, page-out and view methods forward this page's GameObject and index to the
 * optional callbacks stored by Init. Init must come before SetPageItemsCount, because new items
 * are instantiated from the prefab it stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


namespace CalvaLor.Item
{
    /// <summary>
    /// TablePage，负责管理一页的物体布局。
    /// 每页实际显示多少物体在运行时确定，暴露给外部的函数是 SetPageItemsCount 来调整 TablePage 的 Item 的开关。
    /// </summary>
    public class TablePage : TKBehaviour
    {
        /// <summary>
        /// Passed unchanged to every callback alongside the item or the page object.
        /// </summary>
        private int _pageIndex;                          //页码索引
        

        private GameObject _itemPrefab;
        private int _itemCount;         //当前页的物体数量

        /// <summary>
        /// The pool only grows; items past the current count are kept inactive rather than
        /// destroyed.
        /// </summary>
        private List<GameObject> _itemGoList = new List<GameObject>();

        private Action<GameObject, int, int> _onUpdateItemFunc;
        private Action<GameObject, int> _onPageInFunc;
        private Action<GameObject, int> _onPageOutFunc;
        private Action<GameObject, int> _onPageInTheViewFunc;
        private Action<GameObject, int> _onPageOutOfViewFunc;

        /// <summary>
        /// Starts false, so UpdateAllItems waits frame by frame until the first SetPageItemsCount
        /// has built the pool.
        /// </summary>
        private bool _isFinishedResetItemsBuff;



        public void Init(GameObject itemPrefab, Action<GameObject, int, int> onUpdateItemFunc, Action<GameObject, int> onPageInFunc = null, Action<GameObject, int> onPageOutFunc = null
            , Action<GameObject, int> onPageInTheViewFunc = null, Action<GameObject, int> onPageOutOfViewFunc = null)
        {
            _itemPrefab = itemPrefab;
            _onUpdateItemFunc = onUpdateItemFunc;
            _onPageInFunc = onPageInFunc;
            _onPageOutFunc = onPageOutFunc;
            _onPageInTheViewFunc = onPageInTheViewFunc;
            _onPageOutOfViewFunc = onPageOutOfViewFunc;
        }


        public void SetPageIndex(int pageIndex)
        {
            _pageIndex = pageIndex;
        }
        public int GetPageIndex()
        {
            return _pageIndex;
        }

        public void SetPageItemsCount(int count)
        {
            // The count is stored first because ResetItemsBuff reads it; the rebuild runs
            // synchronously.
            _itemCount = count;
            ResetItemsBuff();
        }
        public int GetPageItemsCount()
        {
            return _itemCount;
        }



        /// <summary>
        /// 等待 ResetItemsBuff 完成、物体准备就绪后，更新当前页的所有物体
        /// </summary>
        /// <returns></returns>
        public IEnumerator UpdateAllItems()
        {
            while (!_isFinishedResetItemsBuff)
            {
                yield return null;
            }

            // After ResetItemsBuff the pool is at least as large as the count, so this only trips
            // if the two fall out of step.
            if (_itemCount > _itemGoList.Count)
            {
                UnityEngine.Debug.LogError("TablePage :: UpdateAllItems : (_itemCount > _itemGoList.Count)");
                yield break;
            }


            for (int i = 0; i < _itemCount && i < _itemGoList.Count; i++)
            {
                if (_onUpdateItemFunc != null)
                {
                    // Each active item is passed with the page index and its slot, from 0 to count
                    // - 1.
                    _onUpdateItemFunc(_itemGoList[i], _pageIndex, i);
                }
            }

        }


        //All the Gos
        public List<GameObject> GetPageItemGos()
        {
            // A copy, so callers can change the list without touching the pool; inactive items are
            // included.
            List<GameObject> list = new List<GameObject>(_itemGoList);
            return list;
        }
        public GameObject GetItemGo(int index)
        {
            // Indexes the whole pool, including inactive slots, and throws for an index outside
            // it.
            GameObject itemGo = _itemGoList[index];
            return itemGo;
        }

        public int GetItemIndex(GameObject itemGo)
        {
            // Returns -1 for an object that is not in this page's pool.
            int index = _itemGoList.IndexOf(itemGo);
            return index;
        }


        public void PageOut()
        {
            if (_onPageOutFunc != null)
            {
                _onPageOutFunc(gameObject, _pageIndex);
            }
        }

        public void PageIn()
        {
            if (_onPageInFunc != null)
            {
                _onPageInFunc(gameObject, _pageIndex);
            }
        }

        public void PageInTheView()
        {
            if (_onPageInTheViewFunc != null)
            {
                _onPageInTheViewFunc(gameObject, _pageIndex);
            }
        }

        public void PageOutOfView()
        {
            if (_onPageOutOfViewFunc != null)
            {
                _onPageOutOfViewFunc(gameObject, _pageIndex);
            }
        }





        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Only the references are dropped here; the items themselves are children of the page.
            _itemGoList.Clear();
        }





        private void ResetItemsBuff()
        {
            _isFinishedResetItemsBuff = false;

            int itemBufferCount = _itemGoList.Count;
            // Example: with 3 pooled items and a count of 5, diff is 2 and two items are created;
            // with 5 pooled and a count of 2, diff is -3, nothing is created, slots 0–1 are
            // enabled and slots 4 down to 2 are disabled.
            int diff = _itemCount - itemBufferCount;
            for (int i = 0; i < diff; i++)
            {
                GameObject go = Instantiate(_itemPrefab);
                go.transform.SetParent(transform);

                // The local transform is reset after parenting so each new item starts at the page
                // origin at unit scale, whatever the prefab's own transform is.
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                _itemGoList.Add(go);
            }

            for (int i = 0; i < _itemCount; i++)
            {
                _itemGoList[i].SetActive(true);
            }

            for (int i = _itemGoList.Count - 1; i >= _itemCount; i--)
            {
                _itemGoList[i].SetActive(false);
            }

            _isFinishedResetItemsBuff = true;
        }

       



    }//End of class
}//End of namespace
