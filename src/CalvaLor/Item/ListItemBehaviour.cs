/*
 * Two behaviours cooperate to build a scrollable grid list. `List` keeps an ordered set of item
 * objects and parents them under a content object that carries a `GridLayoutGroup`. It resizes
 * that content from cell size, spacing and padding, moves the content to bring an item into view,
 * and in `Update` fires `LoadHeadCallBack` each time the content scrolls past another buffer's
 * worth of rows. `ListItemBehaviour` sits on each item and receives pointer and drag events. It
 * forwards drags to the `ScrollRect` that `List` hands it, so dragging an item scrolls the list,
 * times presses in `LateUpdate` to tell a click from a long press, and tints the item's `Button`
 * pressed colour as feedback. The `_content`, `_scrollRect` and `_viewPort` caches are filled by
 * `Init`, which `SetList` and the insert, scroll and reorder methods call first; `ResetListSize`,
 * `GetRows`, `GetLines` and `Update` read `_content` directly and need one of those calls to have
 * run before them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using WelviVio;
using TKCore;
using UnityEngine.Events;

namespace CalvaLor.Item
{
    /// <summary>
    /// List组件,逻辑上一个Content是一个List
    /// </summary>
    public class List : TKBehaviour
    {
        /// <summary>
        /// Cached content object, taken from the first entry of the `GameObjectList` component on
        /// this object; item objects are parented under it.
        /// </summary>
        private GameObject _content;
        private GameObject _viewPort;
        private ScrollRect _scrollRect;
        /// <summary>
        /// Holds the flag passed with the items currently shown, so the next `SetList` destroys
        /// those items only if their own call asked for it.
        /// </summary>
        private bool _isAutoDestroy;
 
        /// <summary>
        /// Turns on the per-frame check in `Update` that requests more items as the content
        /// scrolls.
        /// </summary>
        public bool IsLoadedHead;
        /// <summary>
        /// ScrollToTopCallBack
        /// for-param(int)lastEndIndex
        /// </summary>
        public Action<int> LoadHeadCallBack;
        /// <summary>
        /// Number of buffers already requested through `Update`; it only grows, and it scales both
        /// the scroll threshold and the index passed to the callback.
        /// </summary>
        private int loadedBufferSize;
        /// <summary>
        /// Logical item order; the insert and reorder methods keep the content's child sibling
        /// order matching it.
        /// </summary>
        private List<GameObject> _listItemGroup = new List<GameObject>();

        /// <summary>
        /// 竖着滚,还是横着滚
        /// </summary>
        private bool _isVertical = true;

        public GameObject Content
        {
            get
            {
                if (_content == null)
                {
                    // Throws if the object has no `GameObjectList` component or its list is empty.
                    _content = gameObject.GetComponent<GameObjectList>().GameObjectLst[0];
                }
                return _content;
            }
        }
        public GameObject ViewPort
        {
            get
            {
                if (_viewPort == null)
                {
                    // Looks up a child named "Viewport"; `Init` instead takes the viewport
                    // assigned on the `ScrollRect`.
                    _viewPort = gameObject.transform.Find("Viewport").gameObject;
                }
                return _viewPort;
            }
        }
        public ScrollRect scrollRect
        {
            get
            {
                if (_scrollRect == null)
                {
                    _scrollRect = gameObject.GetComponent<ScrollRect>();
                }
                return _scrollRect;
            }
        }

        public bool isVertical
        {
            get
            {
                return _isVertical;
            }
            set
            {
                _isVertical = value;
            }
        }
        /// <summary>
        /// Offset added to every index passed to `LoadHeadCallBack` from `Update`.
        /// </summary>
        public int InitialItemNum { get; set; }
        /// <summary>
        /// Item count per requested buffer, used both as the row multiplier for the scroll
        /// threshold and as the index step.
        /// </summary>
        public int BufferSize { get; set; }
        protected void Update()
        {
            // The threshold counts one row per item, as a single-column list. For example, with
            // BufferSize 10, cell height 100 and spacing 10, the first check fires at content y >=
            // 0 and the next at y >= 1100. The callback receives InitialItemNum + 0, then
            // InitialItemNum + 10.
            if (IsLoadedHead)
            {
                GridLayoutGroup gridLayoutGroup =_content.GetComponent<GridLayoutGroup>();
                Vector2 cellSize = gridLayoutGroup.cellSize;
                Vector2 spacing = gridLayoutGroup.spacing;
                float itemVerHeight = this.loadedBufferSize * this.BufferSize * (cellSize.y + spacing.y);
                if (_content.GetComponent<RectTransform>().anchoredPosition.y >= itemVerHeight)
                {
                    // The callback gets the index computed before the counter is incremented, so
                    // each buffer's start index is reported once.
                    this.LoadHeadCallBack(this.InitialItemNum + this.loadedBufferSize * this.BufferSize);
                    this.loadedBufferSize++;

                }
            }
        }
        /// <summary>
        /// Fills each cache only while it is still null. It needs a `ScrollRect` on this object,
        /// because the viewport is read from it.
        /// </summary>
        private void Init()
        {
            if (gameObject != null)
            {
                // Content stays null when there is no `GameObjectList`; callers then keep items in
                // the list without parenting or sizing.
                if (_content == null && gameObject.GetComponent<GameObjectList>() != null)
                {
                    _content = gameObject.GetComponent<GameObjectList>().GameObjectLst[0];
                }
                if (_scrollRect == null)
                {
                    _scrollRect = gameObject.GetComponent<ScrollRect>();
                }

                if (_viewPort == null)
                {
                    _viewPort = _scrollRect.viewport.gameObject;
                }
            }
        }

        /// <summary>
        /// 设置整个列表的显示数据
        /// 数据来源为gameobjectList
        /// </summary>
        /// <param name="gameobjectList">显示的数据</param>
        /// <param name="isVertical">是否上下滑动</param>
        /// <param name="isAutoDestroy">是否自动销毁列表项</param>
        public void SetList(List<GameObject> gameobjectList, bool isVertical = true, bool isAutoDestroy = false)
        {
            Init();
            _isVertical = isVertical;
            // Detaches the previous items from the content before they are replaced, and destroys
            // them only when the previous call requested auto-destroy.
            for (int i = 0; i < _listItemGroup.Count; i++)
            {
                GameObject gameObject = _listItemGroup[i];

                if (gameObject != null)
                {
                    gameObject.transform.SetParent(null, false);
                    if (_isAutoDestroy)
                    {
                        Destroy(gameObject);
                    }
                }
            }
            _listItemGroup.Clear();
            _listItemGroup.AddRange(gameobjectList);
            // Stored after the loop above, so this flag governs the items added now, when they are
            // replaced later.
            _isAutoDestroy = isAutoDestroy;
            // Without a content object the items are only recorded; they are not parented, given
            // the scroll rect, or used to resize anything.
            if (_content != null)
            {
                for (int i = 0; i < _listItemGroup.Count(); i++)
                {
                    // `SetParent` with `worldPositionStays` false keeps each item's local layout
                    // values, and each item is appended as the last child, so child order follows
                    // the list order.
                    _listItemGroup[i].transform.SetParent(_content.transform, false);
                    ListItemBehaviour item = _listItemGroup[i].GetComponent<ListItemBehaviour>();
                    if (item != null)
                    {
                        // Lets the item pass its drag events to the list's `ScrollRect`, so
                        // dragging on an item still scrolls the list.
                        item.ScrollRect = _scrollRect;
                    }
                }
                //重新调整content大小
                ResetListSize();
            }

        }

        /// <summary>
        /// 清除数据项
        /// </summary>
        public void Clear(bool destoryObject = false)
        {
            // Only forgets the items: undestroyed objects stay under the content, and the content
            // size is not recalculated.
            if (destoryObject)
            {
                foreach (GameObject child in _listItemGroup)
                {
                    Destroy(child);
                }
            }
            _listItemGroup.Clear();
        }
        /// <summary>
        /// 制定索引插入节点
        /// </summary>
        /// <param name="listItem"></param>
        /// <param name="index"></param>
        public void AddItemBasedIndex(GameObject listItem, int index)
        {
            Init();


            if (listItem != null)
            {
                // Too-large indexes append. For example, with 3 items, index 7 becomes 3. A
                // negative index makes `List.Insert` throw.
                if (index > _listItemGroup.Count)
                {
                    index = _listItemGroup.Count;
                }
                _listItemGroup.Insert(index, listItem);
                if (_content != null)
                {
                    listItem.transform.SetParent(_content.transform, false);

                    // Keeps the visual order under the grid layout equal to the list index; this
                    // assumes the content holds only this list's items.
                    listItem.transform.SetSiblingIndex(index);


                    ListItemBehaviour item = listItem.GetComponent<ListItemBehaviour>();
                    if (item != null)
                    {
                        item.ScrollRect = _scrollRect;
                    }

                    //重新调整content大小
                    ResetListSize();
                }
            }
        }

        /// <summary>
        /// 从容器中移除一个节点
        /// </summary>
        /// <param name="listItem"></param>
        public void RemoveListItem(GameObject listItem)
        {
            // The object is dropped from the list and the size is recalculated, but it is neither
            // unparented nor destroyed here.
            if (listItem != null)
            {
                if (_listItemGroup.Contains(listItem))
                {
                    _listItemGroup.Remove(listItem);
                    ResetListSize();
                }

            }
        }


        /// <summary>
        /// 重新调整列表大小,用于添加item后同步调整Content大小
        /// </summary>
        public void ResetListSize()
        {

            // Height is rows times cell height, plus the gaps between rows, plus top padding and
            // 10. For example, 5 items in 2 columns give 3 rows; with cell 100, spacing 10 and top
            // 20, that is 2*110 + 100 + 20 + 10 = 350. With no items, the result is just the top
            // padding.
            GridLayoutGroup glg = _content.GetComponent<GridLayoutGroup>();
            RectTransform rectTF = _content.gameObject.GetComponent<RectTransform>();
            Vector2 size = glg.cellSize;
            Vector2 contentSize = rectTF.sizeDelta;
            Vector2 spacing = glg.spacing;
            if (_isVertical)
            {
                int rows = GetRows();
                int padTop = glg.padding.top;
                float contentHeight = (rows - 1) * (size.y + spacing.y) + size.y + padTop + 10;
                rectTF.sizeDelta = new Vector2(contentSize.x, contentHeight);

            }
            else
            {
                // Horizontal mode treats every item as one column of a single row, so width grows
                // by cell plus spacing per item; right padding is not added.
                int padLeft = _content.GetComponent<GridLayoutGroup>().padding.left;
                float contentWidth = (_listItemGroup.Count - 1) * (size.x + spacing.x) + size.x + padLeft + 10;
                _content.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(contentWidth, contentSize.y);
            }
        }

        /// <summary>
        /// 获取表格行数
        /// </summary>
        /// <returns></returns>
        public int GetRows()
        {
            // Columns that fit the content's width are floor((width - horizontal padding + spacing
            // + 0.001) / (cell + spacing)). The extra spacing accounts for n cells having only n-1
            // gaps, and 0.001 absorbs float error on an exact fit. For example, width 230, cell
            // 100 and spacing 10 give 2 columns, and 5 items give ceil(2.5) = 3 rows.
            GridLayoutGroup glg = _content.GetComponent<GridLayoutGroup>();
            RectTransform viewportTF = _content.gameObject.GetComponent<RectTransform>();
            int columns = Mathf.Max(1,
                Mathf.FloorToInt(
                    (viewportTF.rect.size.x - glg.padding.horizontal +
                     glg.spacing.x + 0.001f) / (glg.cellSize.x + glg.spacing.x)));
            var rows = Mathf.CeilToInt((float) _listItemGroup.Count / columns);
            return rows;
        }

        /// <summary>
        /// 获取表格列数
        /// </summary>
        /// <returns></returns>
        public int GetLines()
        {
            // Mirror of `GetRows` on the vertical axis: rows that fit the content's height, then
            // the number of columns needed for all items.
            GridLayoutGroup glg = _content.GetComponent<GridLayoutGroup>();
            RectTransform viewportTF = _content.gameObject.GetComponent<RectTransform>();
            int rows = Mathf.Max(1,
                Mathf.FloorToInt(
                    (viewportTF.rect.size.y - glg.padding.vertical +
                     glg.spacing.y + 0.001f) / (glg.cellSize.y + glg.spacing.y)));
            var columns = Mathf.CeilToInt((float) _listItemGroup.Count / rows);
            return columns;
        }

        /// <summary>
        /// 根据索引取得列表对象
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GameObject GetListItemByIndex(int index)
        {
            // An out-of-range index throws from the list indexer. A destroyed object compares
            // equal to null through Unity's equality, so it is returned as a plain null.
            GameObject listItem = null;
            if (_listItemGroup[index] != null)
            {
                listItem = _listItemGroup[index];
            }
            return listItem;
        }

        /// <summary>
        /// 滚动某个Item到可视区域
        /// 可视区域的顶部或者尾部
        /// </summary>
        /// <param name="itemIndex"></param>
        public void ScrollItemToViewPort(int itemIndex)
        {
            // Moves the content directly rather than through the `ScrollRect`, placing the item's
            // row or column at the start of the view. The offset is clamped to between 0 and the
            // content size minus the viewport size.
            Init();
            float offSet = 0;
            int pading = _content.GetComponent<GridLayoutGroup>().padding.top;
            Vector2 size = _content.GetComponent<GridLayoutGroup>().cellSize;
            Vector2 spacing = _content.GetComponent<GridLayoutGroup>().spacing;
            Vector2 contentSize = _content.gameObject.GetComponent<RectTransform>().sizeDelta;
            Rect viewPortRect = _viewPort.gameObject.GetComponent<RectTransform>().rect;
            Vector3 localPosition = _content.gameObject.GetComponent<Transform>().localPosition;

            //list是按照竖直方向
            if (_isVertical)
            {
                // Index 0 or below keeps offset 0. Items in the first row also yield 0, because (0
                // - 1) * (cell + spacing) cancels the leading spacing and cell.
                if (itemIndex > 0)
                {
                    // Offset to the top of the item's row: the rows above it in full cells plus
                    // one spacing, with columns counted as GetRows does, e.g. index 3 of a
                    // 1-column list, cell 100, spacing 10: 10+2*110+100=330. Padding is loaded but
                    // unused here.
                    int columns = Mathf.Max(1, Mathf.FloorToInt((_content.GetComponent<RectTransform>().rect.size.x - _content.GetComponent<GridLayoutGroup>().padding.horizontal + spacing.x + 0.001f) / (size.x + spacing.x)));
                    int row = itemIndex / columns;
                    offSet = spacing.y + (row - 1) * (size.y + spacing.y) + size.y;
                }

                //滚动列表到底，没有滚动条
                float maxOffset = contentSize.y - (viewPortRect.height);

                // Content smaller than the viewport cannot scroll, so it stays at the start.
                if (maxOffset < 0)
                {
                    offSet = 0;
                }
                else
                {
                    if (offSet > maxOffset)
                    {
                        offSet = maxOffset;
                    }
                }
                _content.gameObject.GetComponent<Transform>().localPosition = new Vector3(localPosition.x, offSet, localPosition.z);
            }
            else
            {//水平方向滚动
                if (itemIndex > 0)
                {
                    // This reduces to itemIndex * (cell + spacing), ignoring left padding. For
                    // example, index 2 with cell 100 and spacing 10 gives 220; with content 350
                    // wide and a viewport 200 wide, it is clamped to 150.
                    offSet = spacing.x + (itemIndex - 1) * (size.x + spacing.x) + size.x;
                }
                //滚动列表到最右，没有滚动条
                float maxOffset = contentSize.x - (viewPortRect.width);

                if (maxOffset < 0)
                {
                    offSet = 0;
                }
                else
                {
                    if (offSet > maxOffset)
                    {
                        offSet = maxOffset;
                    }
                }
                // Content moves left (negative x) to reveal items further right, while vertical
                // scrolling uses positive y.
                _content.gameObject.GetComponent<Transform>().localPosition = new Vector3(-offSet, localPosition.y, localPosition.z);
            }
        }
        /// <summary>
        /// 禁用content上的gridlayout，用于关闭list排序功能
        /// </summary>
        public void DisableGridLayout()
        {
            // Uses the lazy `Content` property, so this works before `Init`. While the layout is
            // disabled, sibling-index changes such as those from `ResetItemIndex` no longer
            // rearrange the items on screen.
            if (Content != null)
            {
                GridLayoutGroup g = Content.GetComponent<GridLayoutGroup>();
                if (g != null)
                {
                    g.enabled = false;
                }
            }
        }

        /// <summary>
        /// 启用gridlayout，用于恢复list排序功能
        /// </summary>
        public void EnableGridLayout()
        {
            //还原
            if (Content != null)
            {
                GridLayoutGroup g = Content.GetComponent<GridLayoutGroup>();
                if (g != null)
                {
                    g.enabled = true;
                }
            }
        }

        /// <summary>
        /// Requests the buffers starting at index 0 and at BufferSize, without changing
        /// `loadedBufferSize` or adding `InitialItemNum`.
        /// </summary>
        private void InitLoadHead()
        {
            this.LoadHeadCallBack(0 * BufferSize);
            this.LoadHeadCallBack(BufferSize);
        }

        /// <summary>
        /// 禁用滚动条
        /// </summary>
        public void DisableScroll()
        {
            // Acts only on the cached scroll rect, so it does nothing until `Init` or the
            // `scrollRect` property has filled the cache.
            if (_scrollRect != null)
            {
                _scrollRect.enabled = false;
            }
        }
        /// <summary>
        /// 启用滚动条
        /// </summary>
        public void EnableScroll()
        {
            if (_scrollRect != null)
            {
                _scrollRect.enabled = true;
            }
        }

        /// <summary>
        /// 底层操作目标节点的显示位置,用于拖拽改变排序
        /// </summary>
        /// <param name="listItem"></param>
        /// <param name="index"></param>
        public void ResetItemIndex(GameObject listItem, int index)
        {
            // Removes the item, then clamps the index against the shortened list. For example,
            // moving the first of 4 items to index 9 puts it last, at 3. The size is not
            // recalculated, and an item not yet in the list is inserted without being parented.
            Init();
            if (listItem != null)
            {
                _listItemGroup.Remove(listItem);
                if (index > _listItemGroup.Count)
                {
                    index = _listItemGroup.Count;
                }
                _listItemGroup.Insert(index, listItem);
                listItem.transform.SetSiblingIndex(index);

            }

        }

        /// <summary>
        /// 获取列表项数量
        /// </summary>
        /// <returns></returns>
        public int GetListItemCount()
        {
            // Guards against a null list before counting.
            var result = _listItemGroup == null ? 0 : _listItemGroup.Count;
            return result;
        }

        /// <summary>
        /// 获取列表项数据
        /// </summary>
        /// <returns></returns>
        public List<GameObject> GetListItemGroup()
        {
            // Returns the live internal list; changes made through it bypass parenting, sibling
            // order and resizing.
            return _listItemGroup;
        }

    }

    /// <summary>
    /// 列表里的item脚本的基类
    /// 负责提供额外的事件响应能力,包括长按等
    /// 实际逻辑由上层挂接的事件响应方法进行响应
    /// 以silderbox控件为例，当检测到按下后，会检测
    /// 是否持续按下足够长时间，如果是 会认为触发
    /// 长按功能，并执行itempointdown事件
    /// 如果在触发长按事件前，移动了一定距离，会
    /// 执行对应的phase，以及响应的itempoint事件
    /// </summary>
    public class ListItemBehaviour : TKBehaviour,
        IDragHandler,
        IBeginDragHandler,
        IEndDragHandler,
        IPointerDownHandler,
        IPointerUpHandler,
        IPointerClickHandler,
        IPointerEnterHandler
    {
        /// <summary>
        /// Press duration in seconds, compared with accumulated `Time.deltaTime`. Shorter presses
        /// count as clicks and longer ones as long presses.
        /// </summary>
        public float DEFAULT_CLICK_TIME = UIEventListenerMgr.LimitClickTime;
        /// <summary>
        /// Screen size is captured once when the component is created and used to turn drag
        /// distances into fractions of the screen.
        /// </summary>
        private float _screenWidth = UIEventListenerMgr.ScreenWidth;
        private float _screenHeight = UIEventListenerMgr.ScreenHeight;
        /// <summary>
        /// Grey level restored to the button's pressed colour on release; 1 (white) is used once a
        /// press turns long or a drag leaves the limits.
        /// </summary>
        private float _color = 0.78f;

        /// <summary>
        /// 拖拽开始时调用
        /// </summary>
        public System.Action<GameObject, PointerEventData> OnItemBeginDrag
        {
            get;
            set;
        }

        /// <summary>
        /// 拖拽过程中调用
        /// </summary>
        public System.Action<GameObject, PointerEventData> OnItemDrag
        {
            get;
            set;
        }


        /// <summary>
        /// 拖拽结束时调用
        /// </summary>
        public System.Action<GameObject, PointerEventData> OnItemEndDrag
        {
            get;
            set;
        }
        /// <summary>
        /// 鼠标经过listItem时调用
        /// </summary>
        public System.Action<PointerEventData> OnItemPointEnter
        {
            get;
            set;
        }

        /// <summary>
        /// 鼠标按下 触屏时调用
        /// </summary>
        public System.Action<GameObject, PointerEventData> OnItemPointerDown
        {
            get;
            set;
        }

        /// <summary>
        /// 鼠标松开 离开屏幕时调用
        /// </summary>
        public System.Action<PointerEventData> OnItemPointerUp
        {
            get;
            set;
        }

        /// <summary>
        /// 单击事件
        /// </summary>
        public System.Action<PointerEventData> OnItemPointerClick
        {
            get;
            set;
        }

        /// <summary>
        /// 长按事件
        /// </summary>
        public System.Action<PointerEventData> OnItemLongDown
        {
            get;
            set;
        }

        /// <summary>
        /// 列表滚动条控件
        /// </summary>
        public ScrollRect ScrollRect
        {
            // Assigned by `List` when the item is added; drag events are forwarded to it and its
            // movement is stopped on press.
            get;

            set;
        }

        /// <summary>
        /// Optional object set by `SetScrollBG`; the drag callbacks of its own `ListItemBehaviour`
        /// also receive this item's drags.
        /// </summary>
        private GameObject Content;
        /// <summary>
        /// 拖拽开始时位置
        /// </summary>
        private Vector2 _beginDragPointer;
        /// <summary>
        /// 超出边界值
        /// </summary>
        public bool _isOutLimit;


        /// <summary>
        /// 是否正在拖拽
        /// </summary>
        private bool _isDrag;
        /// <summary>
        /// 是否摁下触摸屏
        /// </summary>
        public bool _isPointerDown;

        /// <summary>
        /// 摁下的计时
        /// </summary>
        public float _pointerDownTimePassed;

        /// <summary>
        /// 鼠标数据
        /// </summary>
        private PointerEventData _pointerEventData;

        /// <summary>
        /// Accumulates press time while held. The long-press handler fires once the threshold is
        /// passed and the pointer stayed within limits, and clearing the pressed flag stops it
        /// repeating. Without a handler, timing and tinting continue every frame until release.
        /// </summary>
        public void LateUpdate()
        {
            if (_isPointerDown)
            {
                _pointerDownTimePassed += UnityEngine.Time.deltaTime;
                if (_pointerDownTimePassed > DEFAULT_CLICK_TIME && _isOutLimit == false)
                {
                    if (OnItemLongDown != null)
                    {
                        OnItemLongDown.Invoke(_pointerEventData);
                        _isPointerDown = false;
                    }
                }
                // Past the threshold the pressed tint switches to white whether or not a long
                // press fired.
                if (_pointerDownTimePassed > DEFAULT_CLICK_TIME)
                {
                    SetBtnPressColor(1);
                }
            }
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            if (OnItemPointEnter != null)
            {
                OnItemPointEnter.Invoke(eventData);
            }
        }

        /// <summary>
        /// 按下计时开始计数
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // The handler runs before the timer and flags are reset, so it sees the previous
            // press's state.
            if (OnItemPointerDown != null)
            {
                OnItemPointerDown.Invoke(gameObject, eventData);
            }

            _pointerDownTimePassed = 0;
            _isPointerDown = true;
            _isOutLimit = false;
            _pointerEventData = eventData;

            // Stops any inertial scrolling, so touching a moving list halts it.
            if (ScrollRect != null)
            {
                ScrollRect.StopMovement();
            }


        }
        /// <summary>
        /// pointup时暂时重置颜色
        /// 逻辑层可以根据游戏需要等级示区域
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerUp(PointerEventData eventData)
        {
            // Ending the press stops `LateUpdate` timing and restores the grey pressed colour.
            if (OnItemPointerUp != null)
            {
                OnItemPointerUp.Invoke(eventData);
            }
            _isPointerDown = false;
            SetBtnPressColor(_color);
        }

        /// <summary>
        /// 鼠标点击
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are dropped when the press lasted past the threshold or a drag is still
            // marked active. The timer is left as is and is reset at the next press.
            if (_pointerDownTimePassed < DEFAULT_CLICK_TIME && _isDrag == false)
            {
                if (OnItemPointerClick != null)
                {
                    OnItemPointerClick.Invoke(eventData);
                }
            }
            _isPointerDown = false;
        }
        /// <summary>
        /// 拖拽开始
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Stores the start position so `OnDrag` can measure the distance moved from it.
            _pointerEventData = eventData;
            _isOutLimit = false;
            _isDrag = true;
            _beginDragPointer = eventData.position;
            if (OnItemBeginDrag != null)
            {
                OnItemBeginDrag.Invoke(gameObject, eventData);
            }


            // Forwards the drag to the list's scroll rect, because the item, not the scroll rect,
            // receives the drag events.
            if (ScrollRect != null)
            {
                ScrollRect.OnBeginDrag(eventData);
            }

            if (Content != null)
            {
                ListItemBehaviour item = Content.GetComponent<ListItemBehaviour>();
                if (item != null && item.OnItemBeginDrag != null)
                {
                    item.OnItemBeginDrag.Invoke(gameObject, eventData);
                }
            }
        }

        /// <summary>
        /// 拖拽过程
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            _pointerEventData = eventData;

            if (ScrollRect != null)
            {
                ScrollRect.OnDrag(eventData);
            }

            if (_isOutLimit == false)
            {
                // Horizontal distance as a fraction of screen width; for example, 54 px on a 1080
                // px screen is 0.05. The vertical check runs only if the horizontal one stayed
                // within its limit.
                float lenghtX = Math.Abs(eventData.position.x - _beginDragPointer.x) / _screenWidth;
                if (lenghtX > UIEventListenerMgr.LimitDragLenghtX)
                {
                    _isOutLimit = true;
                    SetBtnPressColor(1);
                }
                else
                {
                    lenghtX = Math.Abs(eventData.position.y - _beginDragPointer.y) / _screenHeight;
                    if (lenghtX > UIEventListenerMgr.LimitDragLenghtY)
                    {
                        _isOutLimit = true;
                        SetBtnPressColor(1);
                    }
                }
            }

            if (OnItemDrag != null)
            {
                OnItemDrag.Invoke(gameObject, eventData);
            }

            if (Content != null)
            {
                ListItemBehaviour item = Content.GetComponent<ListItemBehaviour>();
                if (item != null && item.OnItemDrag != null)
                {
                    item.OnItemDrag.Invoke(gameObject, eventData);
                }
            }

        }

        /// <summary>
        /// 拖拽结束
        /// </summary>
        /// <param name="eventData"></param>
        public void OnEndDrag(PointerEventData eventData)
        {
            _pointerEventData = eventData;

            if (ScrollRect != null)
            {
                // The doubled velocity is applied before `ScrollRect.OnEndDrag` finishes the drag.
                ScrollRect.velocity *= 2;//长列表结束拖动时减速太快 加速结束状态
                ScrollRect.OnEndDrag(eventData);
            }
            // A drag that ended quickly and stayed within limits is treated as a tap, so it still
            // raises the click handler.
            if (_pointerDownTimePassed < DEFAULT_CLICK_TIME && _isOutLimit == false)
            {
                if (OnItemPointerClick != null)
                {
                    OnItemPointerClick.Invoke(eventData);
                    SetBtnPressColor(1f);
                }
            }

            if (OnItemEndDrag != null)
            {
                OnItemEndDrag(gameObject, eventData);
            }

            if (Content != null)
            {
                ListItemBehaviour item = Content.GetComponent<ListItemBehaviour>();
                if (item != null && item.OnItemEndDrag != null)
                {
                    item.OnItemEndDrag.Invoke(gameObject, eventData);
                }
            }


            // Flags are cleared only after all handlers ran, so handlers still see the drag as
            // active.
            _isPointerDown = false;
            _isDrag = false;

            SetBtnPressColor(_color);

        }


        /// <summary>
        /// 修改对象的颜色，用于点击，按下，拖拽等状态下的视觉反馈
        /// </summary>
        /// <param name="value"></param>
        void SetBtnPressColor(float value)
        {
            // `this != null` uses Unity's equality to skip work on a destroyed component. Only a
            // `Button` with colour-tint transition is changed; other transitions are left alone.
            if (this != null && gameObject != null)
            {
                Button button = gameObject.GetComponent<Button>();
                if (button != null)
                {
                    ColorBlock colorBlock = button.colors;
                    if (button.transition == Selectable.Transition.ColorTint)
                    {
                        // Grey of the given level at full alpha; `ColorBlock` is a copy, so it is
                        // written back to take effect.
                        colorBlock.pressedColor = new Color(value, value, value, 1);
                        button.colors = colorBlock;
                    }
                }
            }

        }

        /// <summary>
        /// 动态设置背景的内容（Content），没有使用时调用修改接口
        /// </summary>
        /// <param name="go"></param>
        public void SetScrollBG(GameObject go)
        {
            // Passing null stops the extra drag notifications to another object's callbacks.
            Content = go;
        }
    }
}
