/*
 * Turns a ScrollRect into a recycled list that keeps row objects only for rows overlapping the
 * viewport. Init must run first: it reads the ScrollRect content and viewport, hides the template
 * and sets up a pool under a new cache_root child. SetItemDataList sums row sizes and spacing into
 * the content size, lays out the visible rows through SetScrollPosition and resizes the content.
 * Update then compares the content position with the previous frame and may drop and add one row
 * at each end per call. Rows run along +x when horizontal and along -y when vertical, which
 * _directionFactor folds into distances from the list start.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalvaLor.Item
{
    public class UnlimitedList : TKUIBehaviour
    {
        public enum Direction
        {
            Horizontal = 0,
            Vertical = 1,
        }
        /// <summary>
        /// Read by Init and by every layout step, so it must be set before Init.
        /// </summary>
        public Direction _direction = Direction.Vertical;
        public float _spacing;
        private RectTransform _content;
        private GameObject _cacheRoot;
        public GameObject _itemTemp;
        /// <summary>
        /// Null before the first SetItemDataList and after ClearAll; Update does nothing while it
        /// is null.
        /// </summary>
        private IList _dataList;
        /// <summary>
        /// Viewport length along the scroll axis, read in Init and ResetSize.
        /// </summary>
        private float _viewSize;
        private float _contentSize;
        /// <summary>
        /// Content position at the last layout or scroll step; Update compares against it to tell
        /// the scroll direction.
        /// </summary>
        private float _prePosition;
        /// <summary>
        /// Content position captured by Init or ResetSize, used when SetItemDataList is asked to
        /// reset the position.
        /// </summary>
        private float _original_content_pos;
        public Func<object, float> _getItemSizeFun;
        private ItemObjPool _itemObjPool = new ItemObjPool();
        private List<UnlimitedItem> _showItemList = new List<UnlimitedItem>();
        /// <summary>
        /// Data indices of the first and last shown rows, matching the two ends of _showItemList.
        /// </summary>
        private int _min_show_index = -1;
        private int _max_show_index = -1;
        /// <summary>
        /// Template offsets reapplied to every row in AttachChild.
        /// </summary>
        private Vector2 _tempOffsetMin;
        private Vector2 _tempOffsetMax;

        /// <summary>
        /// +1 for horizontal, -1 for vertical. Multiplying a position by it gives the distance from
        /// the list start: a vertical row at y -110 is 110 from the start.
        /// </summary>
        private int _directionFactor = 1;

        public GameObject ContentGo
        {
            get
            {
                return _content.gameObject;
            }
        }

        /// <summary>
        /// Reads _dataList, so it needs a data list to be set.
        /// </summary>
        private int _itemCount
        {
            get
            {
                return _dataList.Count;
            }
        }

        public float ViewSize
        {
            get
            {
                return _viewSize;
            }
        }

        public float ContentSize
        {
            get
            {
                return _contentSize;
            }
        }

        public float ContentPositon
        {
            get
            {
                if (_direction == Direction.Horizontal)
                {
                    return _content.anchoredPosition.x;
                }
                else
                {
                    return _content.anchoredPosition.y;
                }
            }
            set
            {
                Vector3 pos = _content.anchoredPosition;
                if (_direction == Direction.Horizontal)
                {
                    _content.anchoredPosition = new Vector3(value, pos.y, pos.z);
                }
                else
                {
                    _content.anchoredPosition = new Vector3(pos.x, value, pos.z);
                }
            }
        }

        private object GetItemData(int index)
        {
            return _dataList[index];
        }

        /// <summary>
        /// Returns false when the template has no UnlimitedItem; by then the cache root exists and
        /// the template is hidden, but the pool and size function are not set.
        /// </summary>
        public bool Init(GameObject temp, float spacing, Func<object, float> getItemSizeFun)
        {
            _cacheRoot = new GameObject("cache_root");
            _cacheRoot.transform.SetParent(this.transform, false);
            ScrollRect rect = this.GetComponent<ScrollRect>();
            _content = rect.content;
            if (_direction == Direction.Horizontal)
            {
                _viewSize = rect.viewport.rect.size.x;
                _directionFactor = 1;
                // Horizontal content moves to negative x to show later rows, so the factor is +1.
                _original_content_pos = _content.anchoredPosition.x;
            }
            else
            {
                _viewSize = rect.viewport.rect.size.y;
                // Vertical content moves to positive y to show later rows while rows sit at
                // negative y, so the factor is -1.
                _directionFactor = -1;
                _original_content_pos = _content.anchoredPosition.y;
            }

            _itemTemp = temp;
            _itemTemp.SetActive(false);
            _spacing = spacing;

            RectTransform itemRect = _itemTemp.transform as RectTransform;

            if (null == _itemTemp.GetComponent<UnlimitedItem>())
            {
                return false;
            }

            _tempOffsetMin = itemRect.offsetMin;
            _tempOffsetMax = itemRect.offsetMax;

            _getItemSizeFun = getItemSizeFun;

            _itemObjPool.Init(_cacheRoot, _itemTemp);

            return true;
        }

        /// <summary>
        /// The start position is re-read from the current content position just before the rebuild,
        /// so the list keeps its scroll place, clamped to the new sizes.
        /// </summary>
        public void ResetSize()
        {
            ScrollRect rect = this.GetComponent<ScrollRect>();
            if (_direction == Direction.Horizontal)
            {
                _viewSize = rect.viewport.rect.size.x;
                _original_content_pos = _content.anchoredPosition.x;
            }
            else
            {
                _viewSize = rect.viewport.rect.size.y;
                _original_content_pos = _content.anchoredPosition.y;
            }

            IList lst = _dataList;

            this.ClearAll();

            this.SetItemDataList(lst, true, true);
        }

        /// <summary>
        /// Recycles the shown rows without calling their Clear and drops the data list, so Update
        /// stops until new data is set.
        /// </summary>
        public void ClearAll()
        {
            _dataList = null;
            foreach (UnlimitedItem item in _showItemList)
            {
                _itemObjPool.Recycle(item.gameObject);
            }

            _showItemList.Clear();

            _min_show_index = 0;
            _max_show_index = 0;
        }

        public void SetItemDataList(IList dataList, bool reset_position = false, bool fill_content = true)
        {
            this.ClearAll();

            _dataList = dataList;
            _contentSize = 0;
            // Example: sizes 100, 50 and 100 with spacing 10 give 100 + 10 + 50 + 10 + 100 = 270.
            for (int i = 0; i < _itemCount; i++)
            {
                if (i > 0)
                {
                    _contentSize += _spacing;
                }
                _contentSize += _getItemSizeFun(GetItemData(i));
            }

            // With fill_content false no rows are made here; Update builds them on its next call
            // because no rows are shown.
            if (fill_content)
            {
                if (reset_position)
                {
                    SetScrollPosition(_original_content_pos);
                }
                else
                {
                    SetScrollPosition(this.ContentPositon);
                }
            }

            // Content is resized after layout, so the clamp in SetScrollPosition uses _contentSize
            // rather than the content's current size.
            if (_direction == Direction.Horizontal)
            {
                _content.sizeDelta = new Vector2(_contentSize, _content.sizeDelta.y);
            }
            else
            {
                _content.sizeDelta = new Vector2(_content.sizeDelta.x, _contentSize);
            }
        }

        public void SetScrollPosition(float pos)
        {
            if (_direction == Direction.Horizontal)
            {
                // Content shorter than the view pins the position to 0; otherwise horizontal
                // positions are clamped to the range from -(content - view) to 0.
                if (_contentSize < _viewSize)
                {
                    pos = 0;
                }
                else
                {
                    pos = Mathf.Clamp(pos, -(_contentSize - _viewSize), 0);
                }
                _content.anchoredPosition = new Vector2(pos, _content.anchoredPosition.y);
            }
            else
            {
                if (_contentSize < _viewSize)
                {
                    pos = 0;
                }
                else
                {
                    // Vertical positions are clamped to the range 0 to content - view; content 270
                    // and view 200 allow 0 to 70.
                    pos = Mathf.Clamp(pos, 0, _contentSize - _viewSize);
                }
                _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, pos);
            }

            // Both directions turn into the scrolled distance: vertical y 30 and horizontal x -30
            // each give 30, so with a 200 view the visible band is 30 to 230.
            float show_pixel_min = (-this.ContentPositon) * _directionFactor;
            float show_pixel_max = show_pixel_min + _viewSize;

            //从左往右排列
            foreach (UnlimitedItem item in _showItemList)
            {
                _itemObjPool.Recycle(item.gameObject);
            }

            _showItemList.Clear();
            // Rows are rebuilt from scratch, walking from index 0 and accumulating each row's
            // start position.
            float position = 0;
            for (int i = 0; i < _itemCount; i++)
            {
                float itemsize = _getItemSizeFun(GetItemData(i));

                // A row is shown when its far edge passes the band start and its start is not past
                // the band end. With the band 30 to 230, rows of 100, 50 and 100 with spacing 10
                // start at 0, 110 and 170 and end at 100, 160 and 270, so all three are shown.
                if ((position + itemsize * _directionFactor) * _directionFactor > show_pixel_min)
                {
                    if (position * _directionFactor > show_pixel_max)
                    {
                        // Row starts increase with the index, so no later row can be visible.
                        break;
                    }

                    GameObject obj = _itemObjPool.Get();
                    this.AttachChild(obj);
                    UnlimitedItem uitem = obj.GetComponent<UnlimitedItem>();
                    uitem.Init(i, GetItemData(i), this);
                    _showItemList.Add(uitem);
                    uitem.Position = position;
                }
                position += (itemsize + _spacing) * _directionFactor;
            }
            // With no row shown both indices are 0.
            _min_show_index = 0;
            _max_show_index = 0;
            if (_showItemList.Count > 0)
            {
                _min_show_index = _showItemList[0].Index;
                _max_show_index = _showItemList[_showItemList.Count - 1].Index;
            }
            // Recording the position keeps Update from treating this jump as a scroll.
            _prePosition = ContentPositon;
        }

        private void AttachChild(GameObject itemObj)
        {
            // Pooled objects are inactive; this reactivates them, restores the template scale and
            // reapplies the template offsets after moving them under the content.
            itemObj.SetActive(true);
            itemObj.transform.SetParent(_content, false);
            itemObj.transform.localScale = _itemTemp.transform.localScale;
            RectTransform rtran = itemObj.transform as RectTransform;
            rtran.offsetMax = _tempOffsetMax;
            rtran.offsetMin = _tempOffsetMin;
        }

        public void GoHead()
        {
            this.SetScrollPosition(0);
        }

        public void GoTail()
        {
            // Example: content 270 and view 200 give 70, which becomes 70 for vertical and -70 for
            // horizontal, the far end in each case.
            float value = Mathf.Max(_contentSize - _viewSize, 0);

            this.SetScrollPosition(value * _directionFactor * -1);
        }

        public void UpdateShow()
        {
            foreach (UnlimitedItem item in _showItemList)
            {
                item.UpdateUI();
            }
        }

        /// <summary>
        /// Each call may drop at most one row and add at most one row at each end, so a fast scroll
        /// fills the view over several frames.
        /// </summary>
        public virtual void Update()
        {
            if (null == _dataList)
            {
                return;
            }
            if (_dataList.Count == 0)
            {
                return;
            }

            // With data but no shown rows, for example after SetItemDataList with fill_content
            // false, the rows are laid out at the current position.
            if (_showItemList.Count == 0)
            {
                this.SetScrollPosition(this.ContentPositon);
                return;
            }

            float now_position = this.ContentPositon;

            //往左滚，尝试移除第一个
            if ((now_position * _directionFactor) < (_prePosition * _directionFactor))
            {
                UnlimitedItem first_item = _showItemList[0];
                // Offset of the first row's start from the view start: content y 120 and a row at
                // y -110 give (120 - 110) × -1 = -10, so the row starts 10 before the view.
                float fitem1_position = (now_position + first_item.Position) * _directionFactor;
                // Scrolling forward: the first row is dropped once it is fully before the view
                // start, unless it is the only row left.
                if (_showItemList.Count > 1 && (fitem1_position + _getItemSizeFun(first_item._baseItemData)) < 0)
                {
                    first_item.Clear();
                    _itemObjPool.Recycle(first_item.gameObject);
                    _showItemList.RemoveAt(0);
                    _min_show_index++;
                }

                //尝试增加后面的
                if (_max_show_index < _itemCount - 1)
                {
                    UnlimitedItem last_item = _showItemList[_showItemList.Count - 1];
                    float litem1_position = (now_position + last_item.Position) * _directionFactor;
                    // A row is added after the last one when the last row's far edge is inside the
                    // view.
                    if ((litem1_position + _getItemSizeFun(last_item._baseItemData)) < _viewSize)
                    {
                        GameObject obj = _itemObjPool.Get();
                        UnlimitedItem item = obj.GetComponent<UnlimitedItem>();
                        this.AttachChild(obj);
                        _max_show_index++;
                        item.Init(_max_show_index, GetItemData(_max_show_index), this);
                        // The new row starts one row length plus spacing past the last row, in the
                        // list's direction.
                        item.Position = last_item.Position + (_getItemSizeFun(last_item._baseItemData) + _spacing) * _directionFactor;
                        _showItemList.Add(item);
                    }
                }
                _prePosition = now_position;
            }
            else if (now_position * _directionFactor > _prePosition * _directionFactor) //往右移动
            {
                //尝试删除最后一个
                if (_showItemList.Count > 1)
                {
                    UnlimitedItem last_item = _showItemList[_showItemList.Count - 1];
                    // Scrolling toward earlier rows; the last row's start is measured from the
                    // view start the same way.
                    float item1_position = (now_position + last_item.Position) * _directionFactor;
                    // Scrolling back: the last row is dropped once its start is past the view end,
                    // unless it is the only row left.
                    if (item1_position > _viewSize)
                    {
                        last_item.Clear();
                        _itemObjPool.Recycle(last_item.gameObject);
                        _showItemList.RemoveAt(_showItemList.Count - 1);
                        _max_show_index--;
                    }
                }

                //尝试增加前面的
                if (_min_show_index > 0)
                {
                    UnlimitedItem first_item = _showItemList[0];
                    float bitem1_position = (now_position + first_item.Position) * _directionFactor;
                    if (bitem1_position > 0)
                    {
                        GameObject obj = _itemObjPool.Get();
                        UnlimitedItem item = obj.GetComponent<UnlimitedItem>();
                        this.AttachChild(obj);
                        _min_show_index--;
                        item.Init(_min_show_index, GetItemData(_min_show_index), this);
                        // The new row starts its own length plus spacing before the first row.
                        item.Position = first_item.Position - (_getItemSizeFun(item._baseItemData) + _spacing) * _directionFactor;
                        _showItemList.Insert(0, item);
                    }
                }

                _prePosition = now_position;
            }
        }

        /// <summary>
        /// Returns null when no row is shown.
        /// </summary>
        public UnlimitedItem GetLastItem()
        {
            UnlimitedItem item = null;
            if (_showItemList != null && _showItemList.Count > 0)
            {
                item = _showItemList[_showItemList.Count - 1];
            }
            return item;
        }

        /// <summary>
        /// Keeps inactive row objects under the cache root for reuse.
        /// </summary>
        private class ItemObjPool
        {
            private GameObject _temp;
            private GameObject _root;
            private List<GameObject> objList = new List<GameObject>();

            public void Init(GameObject recyle_root, GameObject temp)
            {
                _root = recyle_root;
                _temp = temp;
                // Hides the template so copies made from it start inactive.
                _temp.SetActive(false);
            }

            public void Recycle(GameObject obj)
            {
                obj.SetActive(false);
                // Moving under the root keeps the world position, since worldPositionStays is
                // true.
                obj.transform.SetParent(_root.transform, true);
                objList.Add(obj);
            }

            public GameObject Get()
            {
                if (objList.Count == 0)
                {
                    GameObject ret = GameObject.Instantiate(_temp) as GameObject;
                    return ret;
                }
                else
                {
                    // Reuses the oldest recycled object; new objects come from the template above.
                    GameObject ret = objList[0];
                    objList.RemoveAt(0);
                    // Reparenting with the world position kept can change local scale, so the
                    // template's scale is restored.
                    ret.transform.localScale = _temp.transform.localScale;
                    return ret;
                }
            }
        }
    }
}
