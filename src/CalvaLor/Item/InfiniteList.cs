/*
 * Scrolls a ScrollRect over an IList while instantiating only a fixed pool of cells cloned from
 * m_Cell. Data sizes the content for every item and builds the pool. Each frame, Update compares
 * the content's anchored position with how far the pool has advanced, and when it passes a cell
 * step it rotates one row or column of cells from one end of the pool to the other, repositions
 * them and rebinds them through UpdateItem. After a drag ends, MoveToEnd checks the end distance
 * and fires the end and overflow callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using WelviVio;
using UnityEngine.EventSystems;

/// <summary>
/// 无限滚动列表
/// </summary>
namespace CalvaLor.Item
{
	/// <summary>
	/// 无限滚动的列表功能
	/// </summary>
	public class InfiniteList : TKUIBehaviour
	{

		/// <summary>
		/// 显示的元素
		/// </summary>
		public RectTransform m_Cell;

		/// <summary>
		/// 页长
		/// </summary>
		public Vector2 m_Page;

		/// <summary>
		/// 页边距
		/// </summary>
		public Vector2 m_ItemSpacing = new Vector2(0, 0);

		/// <summary>
		/// 缓冲区
		/// </summary>
		public int m_BufferNo;

		/// <summary>
		/// 滑动方向
		/// </summary>
		public enum Direction
		{
			/// <summary>
			/// 水平
			/// </summary>
			Horizontal,
			/// <summary>
			/// 竖直
			/// </summary>
			Vertical
		}

		/// <summary>
		/// 实例对象
		/// </summary>
		public Type itemType;

		/// <summary>
		/// 获取实例对象的UI组件
		/// </summary>
		public interface IInfiniteListItem
		{
			/// <summary>
			/// 更新列表Item
			/// </summary>
			void UpdateItem(int index, GameObject go, object data, UnityEngine.UI.ScrollRect ScrollRect = null);

			/// <summary>
			/// 刷新UI显示
			/// </summary>
			void RefreshItemUI();
		}

		/// <summary>
		/// Content对象
		/// </summary>
		[UIObject("Content")] 
		public GameObject ContentGo{ get ; set; }

		/// <summary>
		/// Pool of cells, kept in ascending data-index order because Update rotates this list
		/// together with the cell positions.
		/// </summary>
		private List<RectTransform> m_InstantiateItems = new List<RectTransform>();

		private Direction direction = Direction.Vertical;

		public List<RectTransform> InstantiateItems{ get { return m_InstantiateItems; } }

		private IList m_Datas;

		/// <summary>
		/// 列表数据项
		/// </summary>
		public IList Datas { get { return m_Datas; } }

		/// <summary>
		/// Starts far from any real position, so the first Update fires UpdateCB.
		/// </summary>
		private float m_PrevDirectionPos = -10000.0f;

		/// <summary>
		/// Scroll offset, in whole cell steps (cell size plus spacing), up to which rows have been
		/// recycled: 0 at the start, more negative further on, bounded by -MaxPrevPos.
		/// </summary>
		private float m_PrevPos;

		/// <summary>
		/// Rows or columns the pool has advanced; the first bound data index is m_CurrentIndex *
		/// PageScale.
		/// </summary>
		private int m_CurrentIndex;

		private int dataIndex;


		/// <summary>
		/// 显示区域大小
		/// </summary>
		public Vector2 CellRect
		{
			get
			{
				// Falls back to 100x100 when no cell template is set.
				return m_Cell != null ? m_Cell.sizeDelta : new Vector2(100, 100);
			}
		}

		/// <summary>
		/// 滑动scale
		/// </summary>
		public float CellScale {
			get{ 
				return direction == Direction.Horizontal ? CellRect.x : CellRect.y;
			}
		}

		UnityEngine.UI.ScrollRect m_ScrollRect;

		/// <summary>
		/// 滑动距离
		/// </summary>
		public float DirectionPos {
			get{ 
				return direction == Direction.Horizontal ? m_Rect.anchoredPosition.x : m_Rect.anchoredPosition.y;
			}
		}

		RectTransform m_Rect;

		/// <summary>
		/// 实例对象数量
		/// </summary>
		public Vector2 InstantiateSize {
			get {
				// Computed once and cached, so later changes to m_Page or m_BufferNo are not seen.
				// Vertical page (5 rows, 2 columns) with buffer 2 gives (7, 2), 14 cells.
				if(m_InstantiateSize == Vector2.zero)
				{
					float retX, retY;
					if(direction == Direction.Horizontal)
					{
						retX = m_Page.x;
						retY = m_Page.y + m_BufferNo;
					}
					else
					{
						retX = m_Page.x + m_BufferNo;
						retY = m_Page.y;
					}
					m_InstantiateSize = new Vector2(retX, retY);
				}

				return m_InstantiateSize;
			}
		}

		/// <summary>
		/// 总页数
		/// </summary>
		public int PageCount{
			get{ 
				return (int)m_Page.x * (int)m_Page.y;
			}
		}

		/// <summary>
		/// 半页数据长度
		/// </summary>
		public int PageScale{
			get{ 
				// Cells in one row (vertical) or one column (horizontal); Update recycles this
				// many at a time.
				return direction == Direction.Horizontal ? (int)m_Page.x : (int)m_Page.y;
			}
		}

		private Vector2 m_InstantiateSize = Vector2.zero;

		/// <summary>
		/// 实例对象的总数量
		/// </summary>
		public int InstantiateCount{ 
			get{ 
				return (int)InstantiateSize.x * (int)InstantiateSize.y;
			} 
		}


		/// <summary>
		/// 页边距
		/// </summary>
		public float paddingTop;

		protected override void Awake ()
		{
			base.Awake ();
			m_ScrollRect = GetComponent<UnityEngine.UI.ScrollRect> ();
			// A ScrollRect with both axes enabled counts as horizontal.
			this.direction = m_ScrollRect.horizontal ? Direction.Horizontal : Direction.Vertical;
			m_Rect = ContentGo.GetComponent<RectTransform> ();

			UIEventListenerMgr.RegisterEventListener<EndDragListener>(this.gameObject, OnDragEnd);
		}

		/// <summary>
		/// 设置列表数据
		/// </summary>
		/// <param name="data">Data.</param>
		public void Data(object data)
		{
			// data must be an IList, since Count is read right after the cast; the caller's list
			// is kept by reference.
			m_Datas = data as IList;
			int tempSelectIndex = 0;
			while(m_InstantiateItems.Count > 0)
			{
				RemoveItem (tempSelectIndex);
			}
			SetBound(GetRectByNum (m_Datas.Count));
			m_PrevPos = 0.0f;
			dataIndex = 0;
			m_CurrentIndex = 0;
			m_Rect.anchoredPosition = new Vector2 (0, 0);
			// 30 items with a 14-cell pool create 14 cells; 5 items create exactly 5.
			if(m_Datas.Count > InstantiateCount)
			{
				while(m_InstantiateItems.Count < InstantiateCount)
				{
					CreateItem(m_InstantiateItems.Count);
				}
			}
			else
			{
				//需要释放item
				while(m_InstantiateItems.Count > m_Datas.Count)
				{
					RemoveItem(m_InstantiateItems.Count - 1);
				}
				while(m_InstantiateItems.Count < m_Datas.Count)
				{
					CreateItem(m_InstantiateItems.Count);
				}
			}
		}

		/// <summary>
		/// 刷新列表数据
		/// </summary>
		public void UpdateData(object data)
		{
			// Only the reference changes; cells and content size stay until ResetContentSize,
			// DelListItem or scrolling rebinds them.
			m_Datas = data as IList;
		}

		/// <summary>
		/// 实例化列表项
		/// </summary>
		private void CreateItem(int index)
		{
			RectTransform item = Instantiate<RectTransform> (m_Cell);
			item.SetParent (ContentGo.transform, false);

			// Anchoring to the top-left lets positions count right and down from the content's
			// corner.
			item.anchorMax = Vector2.up;
			item.anchorMin = Vector2.up;
			item.anchoredPosition = direction == Direction.Horizontal ? 
				new Vector2 (
					(Mathf.Floor (index / InstantiateSize.x) ) * (CellRect.x + m_ItemSpacing.x) + CellRect.x / 2,
					-((index % InstantiateSize.x) ) * (CellRect.y + m_ItemSpacing.y) - paddingTop - CellRect.y / 2)
				: new Vector2(
					(index % InstantiateSize.y) * (CellRect.x + m_ItemSpacing.x) + CellRect.x / 2,
					-(Mathf.Floor (index / InstantiateSize.y)) * (CellRect.y + m_ItemSpacing.y) - paddingTop - CellRect.y / 2);

			m_InstantiateItems.Add(item);
			// itemType must be a Component type implementing IInfiniteListItem, because UpdateItem
			// calls it through that interface.
			Component com = item.gameObject.GetComponent (itemType);
			if(com == null)
			{
				item.gameObject.AddComponent (itemType);
			}

			UpdateItem (index, item.gameObject);
		}

		/// <summary>
		/// 移除列表项
		/// </summary>
		private void RemoveItem(int index)
		{
			//第index项list中减
			RectTransform item = m_InstantiateItems [index];
			m_InstantiateItems.Remove (item); 
			DestroyImmediate (item.gameObject);
		}

		private void RemoveAll()
		{
			//从所有项中删除
			for(int i = 0; i < m_InstantiateItems.Count; i++)
			{
				if(m_InstantiateItems [i] != null)
					Destroy(m_InstantiateItems [i].gameObject);
			}
			m_InstantiateItems.Clear ();
		}

		private Vector2 GetRectByNum(int num)
		{
			// Returns (rows, columns) for num items; the division is in floats, so 11 items in 2
			// columns give (6, 2).
			return direction == Direction.Horizontal ? 
				new Vector2 (
					m_Page.x,
					Mathf.CeilToInt (num / m_Page.x)) :
				new Vector2 (
					Mathf.CeilToInt (num / m_Page.y),
					m_Page.y);
		}

		/// <summary>
		/// Content size from (rows, columns) plus 5 units of margin: 5 rows and 2 columns of 100x50
		/// cells with spacing (10, 5) give width 110 + 100 + 5 = 215 and height 4 * 55 + 50 + 5 +
		/// paddingTop.
		/// </summary>
		private void SetBound(Vector2 bound)
		{
			//主要用于设置content的参数
			m_Rect.sizeDelta = new Vector2 (
				(bound.y - 1) * (CellRect.x + m_ItemSpacing.x) + CellRect.x + 5,
				(bound.x - 1) * (CellRect.y + m_ItemSpacing.y) + CellRect.y + 5 + paddingTop);
		}

		/// <summary>
		/// The max prev position.
		/// </summary>
		public float MaxPrevPos {
			get{ 
				Vector2 rect = GetRectByNum (m_Datas.Count);
				float num;
				float space;
				if(direction == Direction.Horizontal)
				{
					num = rect.y - m_Page.y;
					space = m_ItemSpacing.x;
				}
				else
				{
					num = rect.x - m_Page.x;
					space = m_ItemSpacing.y;
				}
				// Total scroll range in cell steps, for example 10 rows with a 5-row page give 5 *
				// (CellScale + spacing).
				return num * (CellScale + space);
			}
		}

		/// <summary>
		/// 滑动scale
		/// </summary>
		public float scale{ get { 
				// Vertical anchoredPosition.y grows as the list scrolls down while x falls as it
				// scrolls right, so scale * DirectionPos falls as the list advances along either
				// axis.
				return direction == Direction.Horizontal ? 1f : -1f; 
			} }

		void Update()
		{
			float spaceBetweenEachCell = (direction == Direction.Horizontal ? m_ItemSpacing.x : m_ItemSpacing.y);

			if (UpdateCB != null &&
				Math.Abs (DirectionPos - m_PrevDirectionPos) > 1f)
				UpdateCB ();

			m_PrevDirectionPos = DirectionPos;

			// Advancing needs more than two steps past m_PrevPos while going back needs less than
			// one, so a position near a threshold does not rotate rows back and forth every frame.
			while(scale * DirectionPos - m_PrevPos < -(CellScale + spaceBetweenEachCell) * 2)
			{
				if(m_PrevPos <= -MaxPrevPos)
				{
					break;
				}
				//移动size单位，超过此值，则移动cell项目
				m_PrevPos -= (CellScale + spaceBetweenEachCell);
				// The leading row moves to the end; with a 14-cell pool, PageScale 2 and
				// m_CurrentIndex 0 those cells take indices 14 and 15.
				List<RectTransform> itemsFirstPage = m_InstantiateItems.GetRange(0, PageScale);
				m_InstantiateItems.RemoveRange(0, PageScale);
				m_InstantiateItems.AddRange(itemsFirstPage);
				for(int i = 0; i < itemsFirstPage.Count; i ++)
				{
					MoveItemToIndex(m_CurrentIndex * PageScale + m_InstantiateItems.Count + i, itemsFirstPage[i]);
				}
				m_CurrentIndex++;
				dataIndex = m_CurrentIndex * PageScale;
			}
			while(scale * DirectionPos - m_PrevPos > -(CellScale + spaceBetweenEachCell))
			{
				if(Mathf.RoundToInt(m_PrevPos) >= 0)
				{
					break;
				}
				m_PrevPos += CellScale + spaceBetweenEachCell;

				m_CurrentIndex--;
				// m_PrevPos has already moved back here, so stopping at index 0 leaves it one step
				// behind.
				if(m_CurrentIndex < 0)
				{
					break;
				}

				List<RectTransform> itemsLastPage = m_InstantiateItems.GetRange(m_InstantiateItems.Count - PageScale, PageScale);
				m_InstantiateItems.RemoveRange(m_InstantiateItems.Count - PageScale, PageScale);
				// The trailing row moves to the front; going from index 1 to 0, its cells take
				// data indices 0 and 1.
				m_InstantiateItems.InsertRange(0, itemsLastPage);
				for(int i = 0;i < itemsLastPage.Count; i ++)
				{
					MoveItemToIndex(m_CurrentIndex * PageScale + i, itemsLastPage[i]);
				}
				dataIndex = m_CurrentIndex * PageScale;
			}
			// isDragEnd stays set until a callback fires, so MoveToEnd is checked on every frame
			// after a drag ends.
			if (isDragEnd)
				MoveToEnd ();
		}

		/// <summary>
		/// Moves the item to index.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="item">Item.</param>
		void MoveItemToIndex(int index, RectTransform item)
		{
			item.anchoredPosition = GetPosByIndex (index);
			UpdateItem (index, item.gameObject);
		}

		Vector2 GetPosByIndex(int index)
		{
			float retX, retY;
			// Index to (row, column), then to the cell centre: vertical with 2 columns, index 5 is
			// row 2, column 1, giving x = 110 + 50 and y = -110 - paddingTop - 25 for 100x50 cells
			// with spacing (10, 5).
			if (direction == Direction.Horizontal) {
				retX = index % m_Page.x;
				retY = Mathf.FloorToInt (index / m_Page.x);
			} else {
				retX = Mathf.FloorToInt (index / m_Page.y);
				retY = index % m_Page.y;
			}
			return new Vector2(
				retY * (CellRect.x + m_ItemSpacing.x) + CellRect.x / 2,
				-retX * (CellRect.y + m_ItemSpacing.y) - paddingTop - CellRect.y / 2);
		}

		private void UpdateItem(int index, GameObject item)
		{
			// Cells past the end of the data are hidden and skipped by the binding below.
			if(index >= m_Datas.Count)
			{
				item.SetActive (false);
			}
			else
			{
				if(!item.activeSelf)
					item.SetActive(true);
			}

			if(item.activeSelf)
			{
				IInfiniteListItem ifs = item.GetComponent<IInfiniteListItem>();
				UnityEngine.UI.ScrollRect rect = GetComponent<UnityEngine.UI.ScrollRect>();
				ifs.UpdateItem (index, item, m_Datas [index] , rect);
				if(UpdateItemCB != null)
				{
					UpdateItemCB(index, m_Datas[index], item);
				}
			}
		}

		/// <summary>
		/// 删除列表中的某一项
		/// </summary>
		/// <param name="rectTransform">Rect transform.</param>
		public void DelListItem(RectTransform rectTransform)
		{
			int deleteIndex = 0;
			int i = 0;
			for(; i < m_InstantiateItems.Count; i++)
			{
				if(m_InstantiateItems [i] == rectTransform)
					break;
			}
			deleteIndex = i;
			// The underlying list must already have lost the entry; cells from the deleted one
			// onward are rebound so later data shifts up, and a cell not in the pool leaves the
			// loop with no work.
			for(; i < m_InstantiateItems.Count; i++)
			{
				UpdateItem(i + m_CurrentIndex * PageScale,m_InstantiateItems [i].gameObject);
			}

			SetBound(GetRectByNum (m_Datas.Count));
		}

		/// <summary>
		/// 刷新Item的UI
		/// </summary>
		public void RefreshItemUI()
		{
			for(int i = 0; i < m_InstantiateItems.Count; i++)
			{
				if(m_InstantiateItems [i].gameObject.activeSelf)
				{
					IInfiniteListItem ifs = m_InstantiateItems [i].GetComponent<IInfiniteListItem>();
					if(ifs != null)
						ifs.RefreshItemUI ();
				}
			}
		}

		/// <summary>
		/// 重置ContentSize
		/// </summary>
		/// <param name="index">Index.</param>
		public void ResetContentSize(int index)
		{
			SetBound (GetRectByNum(m_Datas.Count));
			// Hidden cells receive consecutive indices from index: with 12 items in a 14-cell pool
			// and 2 items appended, ResetContentSize(12) binds them to 12 and 13.
			for(int i = 0; i < m_InstantiateItems.Count; i++)
			{
				if(!m_InstantiateItems [i].gameObject.activeSelf)
				{
					UpdateItem(index, m_InstantiateItems [i].gameObject);
					index++;
				}
			}
		}

		void MoveToEnd()
		{
			float offset = 200;//设定默认高度
			// The first pooled cell's size along the scroll axis sets the overflow margin; 200 is
			// used when the pool is empty.
			if (InstantiateItems.Count > 0)
				offset = direction == Direction.Horizontal ? InstantiateItems [0].rect.width : InstantiateItems [0].rect.height;
			// Distance that can be scrolled before the content end reaches the viewport end, along
			// the scroll direction; pos is how far the content has scrolled (-x or y).
			float endPos = direction == Direction.Horizontal ? m_Rect.sizeDelta.x - m_ScrollRect.viewport.rect.width : m_Rect.sizeDelta.y - m_ScrollRect.viewport.rect.height;
			float pos = -scale * DirectionPos;
			// Fires when the view has scrolled past the end by two thirds of a cell.
			if (pos > endPos + offset / 3 * 2)
			{
				if (MoveOverFlowCB != null)
					MoveOverFlowCB ();
				isDragEnd = false;
			}
			// Both checks can fire in one call; with endPos 400 and 90-unit cells, overflow needs
			// pos above 460 and the end callback pos above 300.
			if (pos > endPos - 100)
			{
				if (MoveToEndCB != null)
					MoveToEndCB ();
				isDragEnd = false;
			}
		}

		void OnDragEnd(GameObject go, BaseEventData eventData)
		{
			isDragEnd = true;
		}

		/// <summary>
		/// 集合的回调方法
		/// </summary>
		public Action<int,object,GameObject> UpdateItemCB;

		/// <summary>
		/// 当滚动列表拖拽结束后，距离结尾的距离小于100触发
		/// </summary>
		public Action MoveToEndCB;

		/// <summary>
		/// 当滚动列表拖拽结束后，显示的最后一个item显示出三分之二，超出可视区域时触发
		/// </summary>
		public Action MoveOverFlowCB;

		private bool isDragEnd = false;
		/// <summary>
		/// 任何时候调用此回调方法
		/// </summary>
		public Action UpdateCB;

		/// <summary>
		/// 清空
		/// </summary>
		public void Clear()
		{
			// Cells are destroyed at the end of the frame, and the end-drag listener is removed so
			// MoveToEnd stops being armed.
			RemoveAll();
			UIEventListenerMgr.RemoveEventListener<EndDragListener>(this.gameObject);
		}

		/// <summary>
		///获取Item列表
		/// </summary>
		/// <returns>The list item group.</returns>
		public List<RectTransform> GetListItemGroup()
		{
			// Returns the live pool, not a copy, in the order Update maintains.
			return m_InstantiateItems;
		}
	}
}
