/*
 * Base row for UnlimitedList: Init binds the row to its data index, owner list and data, and sizes
 * the RectTransform along the list's axis with the list's size function. Position then reads or
 * sets the row's anchored coordinate on that axis. Init must run before Position, which reads the
 * owner list.
 */
using UnityEngine;

namespace CalvaLor.Item
{
    public class UnlimitedItem : TKUIBehaviour
    {
        protected RectTransform _rectTransform;
        protected UnlimitedList _list;
        public object _baseItemData;
        public int Index;

        public virtual void Init(int index, object itemData, UnlimitedList list)
        {
            Index = index;
            _list = list;
            _baseItemData = itemData;
            _rectTransform = this.transform as RectTransform;

            if (_list._direction == UnlimitedList.Direction.Horizontal)
            {
                // Only the axis size changes; the other dimension keeps its current value.
                _rectTransform.sizeDelta = new Vector2(list._getItemSizeFun(itemData), _rectTransform.sizeDelta.y);
            }
            else
            {
                _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, list._getItemSizeFun(itemData));
            }
        }

        public virtual void UpdateUI()
        {

        }

        public virtual void Clear()
        {
            _baseItemData = null;
        }

        public float Position
        {
            get
            {
                if (_list._direction == UnlimitedList.Direction.Horizontal)
                {
                    return _rectTransform.anchoredPosition.x;
                }
                else
                {
                    return _rectTransform.anchoredPosition.y;
                }
            }
            set
            {
                // The coordinates off the scroll axis come from the template, so every row lines
                // up with it.
                RectTransform t = _list._itemTemp.transform as RectTransform;
                Vector3 p = t.anchoredPosition3D;
                if (_list._direction == UnlimitedList.Direction.Horizontal)
                {
                    _rectTransform.anchoredPosition3D = new Vector3(value, p.y, p.z);
                }
                else
                {
                    _rectTransform.anchoredPosition3D = new Vector3(p.x, value, p.z);
                }
            }
        }
    }
}
