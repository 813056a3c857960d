/*
 * Pages a long item list, building TablePage objects on demand from prefabs loaded through the
 * asset service. InitRes, InitCount and InitDelegate must all be called before the ShowPage
 * coroutine will run. ShowPage waits for any UpdateAllPages pass, builds and fills the requested
 * page, builds up to three neighbours on each side, then drives each page's view transitions.
 * Pages report item slots with their page index, which the group turns into a global item index
 * for the caller's update delegate. The flags _isInUpdatePage and _isFinishedResetPageBuff make
 * the coroutines wait for each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CalvaLor;

namespace CalvaLor.Item
{
	/// <summary>
	/// version 1.0
	/// </summary>
	public class TableGroup : TKBehaviour
	{
		/// <summary>
		/// Set by InitRes, InitCount and InitDelegate; ShowPage refuses to run until all three are
		/// true.
		/// </summary>
		bool _isInitRes = false;
		bool _isInitCount = false;
		bool _isInitDelegate = false;

		GameObject _pagePrefab;
		GameObject _itemPrefab;

		int _pageItemsCount = 0;  //每页的Item数量
		int _totalItemsCount = 0; //总Item数量

		System.Action<GameObject, int> _onUpdateItemFunc = null;
		System.Action<GameObject, int> _onPageInFunc = null;
		System.Action<GameObject, int> _onPageOutFunc = null;
		System.Action<GameObject, int> _onPageInTheViewFunc = null;
		System.Action<GameObject, int> _onPageOutOfViewFunc = null;

		/// <summary>
		/// Rounds up: 23 items at 10 per page gives 2 + 1 = 3 pages, 20 gives 2 and 0 gives 0.
		/// pageItemsCount must be non-zero, since integer division by zero throws.
		/// </summary>
		public static int GetMaxPageCount (int totalItemsCount, int pageItemsCount)
		{
			int maxPageCount = totalItemsCount / pageItemsCount;
			int pageMod = (totalItemsCount % pageItemsCount) == 0 ? 0 : 1; 
			maxPageCount += pageMod;
			return maxPageCount;
		}

		/// <summary>
		/// Built pages keyed by page index; entries are only added, and the whole dictionary is
		/// cleared in OnDestroy.
		/// </summary>
		Dictionary<int, TablePage> _pageDic = new Dictionary<int, TablePage> ();
		public void InitRes (string pageName,string pagePath, string itemName, string itemPath)
		{
			IAssetService assetService = Services.GetService<IAssetService> ();
			// Loading may finish later; CreatePage and UpdatePage wait until both prefabs have
			// arrived.
			assetService.LoadAsset<GameObject> (pagePath, pageName, this.OnPagePrefabLoaded);
			assetService.LoadAsset<GameObject> (itemPath, itemName, this.OnItemPrefabLoaded);
			_isInitRes = true;
		}

		public void InitCount (int pageItemCount, int totalItemCount)
		{
			_pageItemsCount = pageItemCount;
			_totalItemsCount = totalItemCount;

			// Built pages past the new page count are hidden, and those within it are shown again.
			SetRangPageVisible ();
			_isInitCount = true;
		}

		/// <summary>
		/// 委托函数
		/// </summary>
		/// <param name="onUpdateItemFunc">On update item func.</param>
		/// <param name="onPageInFunc">On page in func.</param>
		/// <param name="onPageOutFunc">On page out func.</param>
		/// <param name="onPageInTheViewFunc">On page in the view func.</param>
		/// <param name="onPageOutOfViewFunc">On page out of view func.</param>
		public void InitDelegate (Action<GameObject, int> onUpdateItemFunc,
								 Action<GameObject, int> onPageInFunc = null,
								 Action<GameObject, int> onPageOutFunc = null,
								 Action<GameObject, int> onPageInTheViewFunc = null,
								 Action<GameObject, int> onPageOutOfViewFunc = null
		)
		{
			_onUpdateItemFunc = onUpdateItemFunc;
			_onPageInFunc = onPageInFunc;
			_onPageOutFunc = onPageOutFunc;
			_onPageInTheViewFunc = onPageInTheViewFunc;
			_onPageOutOfViewFunc = onPageOutOfViewFunc;
			_isInitDelegate = true;
		}

		public IEnumerator ShowPage (int index)
		{
			if (!_isInitRes || !_isInitCount || !_isInitDelegate) {
				UnityEngine.Debug.LogError ("TableGroup :: ShowPage : Please do 'InitRes' and 'InitCount' and 'InitDelegate' first!");
				yield break;
			}

			//1. check in page progress

			while (_isInUpdatePage) {
				// Waits while UpdateAllPages is refreshing pages.
				yield return null;
			}  

			//2. check max page count
			int maxPageCount = GetMaxPageCount (_totalItemsCount, _pageItemsCount);
			if (index >= maxPageCount) {
				UnityEngine.Debug.LogError ("TableGroup :: ShowPage : ((index >= maxPageCount))");
				yield break;
			}


			//3.create and update page visual
			if (!_pageDic.ContainsKey (index)) {
				// Only a page not yet built is created and filled here; pages that are already
				// built keep their items until UpdateAllPages runs.
				yield return CreatePage (index);
				yield return UpdatePage (index);
			}

			//4. reset and create the front/back page for buffer
			yield return ResetPageBuff (index);

			//5. change page
			yield return ChangePage (index);

			yield return null;
		}

		/// <summary>
		/// Starts at 0 and is changed only when ChangePage completes.
		/// </summary>
		int _currPageIndex = 0;
		public int GetCurrPageIndex ()
		{
			return _currPageIndex;
		}

		public TablePage GetPage (int index)
		{
			if (!_pageDic.ContainsKey (index)) {
				UnityEngine.Debug.LogError ("TableGroup :: GetPage : (!_pageDic.ContainsKey(index))");
				return null;
			}

			return _pageDic [index];
		}


		public GameObject GetItemGo (int index)
		{
            // Splits a global index into page and slot: index 23 at 10 per page is page 2, slot 3.
            // A page not yet built makes the dictionary indexer throw.
            int pageIndex = index / _pageItemsCount;
            int itemIndex = index % _pageItemsCount;
            var itemGo = _pageDic[pageIndex].GetItemGo(itemIndex);
            return itemGo;
        }

		public int GetItemIndex (GameObject itemGo)
		{
			int itemIndex = -1;
			// Returns the first non-negative result from a built page exactly as that page reports
			// it, without adding the page offset; -1 when no page recognises the object.
			foreach (KeyValuePair<int, TablePage> kv in _pageDic) {
				itemIndex = kv.Value.GetItemIndex (itemGo);
				if (itemIndex >= 0) {
					break;
				}
			}

			return itemIndex;
		}

		public void SetPageItemsCount (int count)
		{
			_pageItemsCount = count;

			// Every built page receives the full per-page count; UpdateAllPages later gives each
			// page its own count, which is smaller on the last page.
			foreach (var data in _pageDic)
			{
				data.Value.SetPageItemsCount (_pageItemsCount);
			}
		}

		public int GetPageItemsCount ()
		{
			return _pageItemsCount;
		}

		/// <summary>
		/// 更新所有页；其实应该也可以做一个private api
		/// </summary>
		/// <returns>The all pages.</returns>
		public IEnumerator UpdateAllPages ()
		{
			// Blocks ShowPage until every built page has its count reset and its items refreshed.
			_isInUpdatePage = true;

			int maxPageCount = GetMaxPageCount (_totalItemsCount, _pageItemsCount);
			for (int i = 0; i < maxPageCount; i++) {
				// Pages never built through ShowPage are skipped; they get their count when built.
				if (!_pageDic.ContainsKey (i)) {
					continue;
				}
				int pageItemCount = this.GetPageItemsCount (i);
				_pageDic [i].SetPageItemsCount (pageItemCount);
				yield return this.UpdatePage (i);
			}

			_isInUpdatePage = false;
			yield return null;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			_pageDic.Clear ();
		}


		void OnPagePrefabLoaded (GameObject tplGo, string asset)
		{
			_pagePrefab = tplGo;
		}

		void OnItemPrefabLoaded (GameObject tplGo, string asset)
		{
			_itemPrefab = tplGo; 
		}
	

		IEnumerator CreatePage (int index)
		{
			////等待资源加载
			while (_pagePrefab == null || _itemPrefab == null) {
				yield return null;
			}

			GameObject pageGo = GameObject.Instantiate (_pagePrefab);
			// After parenting, the page is placed at the group's origin with no rotation and unit
			// scale.
			pageGo.transform.SetParent (this.transform);
			pageGo.transform.localRotation = Quaternion.identity;
			pageGo.transform.localScale = Vector3.one;
			pageGo.transform.localPosition = Vector3.zero;

			// Runs before the new page is added, so only pages already built are reordered: with
			// pages 0, 1, 2 built, their sibling indices become 3, 2, 1.
			UpdateAllPageSiblingIndex ();
			TablePage page = pageGo.GetComponent<TablePage> ();
			// Without a TablePage the object stays in the hierarchy but is not added to the
			// dictionary; a following UpdatePage then waits up to its frame limit before logging.
			if (page == null) {
				Debug.LogError ("TableGroup :: CreatePage : (page == null)");
				yield break;
			}

			// The page reports back through the group's wrapper methods, which forward to the
			// delegates set in InitDelegate.
			page.Init (_itemPrefab, this.OnUpdateItem, this.OnPageIn, this.OnPageOut, this.OnPageInTheView, this.OnPageOutOfView);
			page.SetPageIndex (index);
			page.SetPageItemsCount (GetPageItemsCount (index));
			_pageDic.Add (index, page);

			yield return null;
		}

		void OnUpdateItem (GameObject itemGo, int pageIndex, int itemIndex)
		{
			// Turns a page slot into the global index: page 2, slot 3 at 10 per page gives 23.
			int index = _pageItemsCount * pageIndex + itemIndex;

			if (_onUpdateItemFunc != null) {
				_onUpdateItemFunc (itemGo, index);
			}
		}

		public void OnPageOut (GameObject pageGo, int pageIndex)
		{
			if (_onPageOutFunc != null) {
				_onPageOutFunc (pageGo, pageIndex);
			}
		}

		public void OnPageIn (GameObject pageGo, int pageIndex)
		{
			if (_onPageInFunc != null) {
				_onPageInFunc (pageGo, pageIndex);
			}
		}

		public void OnPageInTheView (GameObject pageGo, int pageIndex)
		{
			if (_onPageInTheViewFunc != null) {
				_onPageInTheViewFunc (pageGo, pageIndex);
			}
		}

		public void OnPageOutOfView (GameObject pageGo, int pageIndex)
		{
			if (_onPageOutOfViewFunc != null) {
				_onPageOutOfViewFunc (pageGo, pageIndex);
			}
		}

		void UpdateAllPageSiblingIndex ()
		{
			int cnt = _pageDic.Count;
			foreach (var data in _pageDic) {
				data.Value.transform.SetSiblingIndex (cnt - data.Key);
			}
		}

		IEnumerator ChangePage (int changeIndex)
		{
			// ResetPageBuff sets this flag once the neighbouring pages exist.
			while (!_isFinishedResetPageBuff) {
				yield return null;
			} 

			// From page 5 to 3, for example: pages 5, 4 and 3 come into view, 4 and 3 page in,
			// then every page but 3 leaves the view.
			if (changeIndex < _currPageIndex) {
				// Going back, every page between the old and new one is brought into view and
				// paged in.
				// Pages in between that were never built are skipped.
				for (int i = _currPageIndex; i >= changeIndex; i--) {
					if (_pageDic.ContainsKey (i)) _pageDic [i].PageInTheView ();
				}
				for (int i = _currPageIndex - 1; i >= changeIndex; i--) {
					if (_pageDic.ContainsKey (i)) _pageDic [i].PageIn ();
				}
				foreach (KeyValuePair<int, TablePage> kv in _pageDic) {
					if (kv.Key != changeIndex) {
						kv.Value.PageOutOfView ();
					}
				}
			} else if (changeIndex > _currPageIndex) {
				// Going forward from 2 to 4, for example: pages 2, 3 and 4 come into view, 2 and 3
				// page out, then every page but 4 leaves the view; pages never built are skipped.
				for (int i = _currPageIndex; i <= changeIndex; i++) {
					if (_pageDic.ContainsKey (i)) _pageDic [i].PageInTheView ();
				}
				for (int i = _currPageIndex; i < changeIndex; i++) {
					if (_pageDic.ContainsKey (i)) _pageDic [i].PageOut ();
				}
				foreach (KeyValuePair<int, TablePage> kv in _pageDic) {
					if (kv.Key != changeIndex) {
						kv.Value.PageOutOfView ();
					}
				}
			} else {
				// On the same page, it alone stays in view.
				foreach (KeyValuePair<int, TablePage> kv in _pageDic) {
					if (kv.Key != changeIndex) {
						kv.Value.PageOutOfView ();
					} else {
						kv.Value.PageInTheView ();
					}
				}
			}

			_currPageIndex = changeIndex;
			yield return null;
		}

		IEnumerator UpdatePage (int index)
		{
			////等待资源加载
			while (_pagePrefab == null || _itemPrefab == null) {
				yield return null;
			}

			//等待生成Page
			int cnt = 0;
			// Gives up after 10000 frames if the page never appears.
			while (!_pageDic.ContainsKey (index) && cnt < 10000) {
				yield return null;
				cnt++;
			}

			if (!_pageDic.ContainsKey (index)) {
				Debug.LogError ("TableGroup :: UpdatePage : !_pageDic.ContainsKey(index)");
				yield break;
			}

			//更新Page类的数据
			yield return _pageDic [index].UpdateAllItems ();
			yield return null;
		}

		int GetPageItemsCount (int pageIndex)
		{
			int maxPageCount = GetMaxPageCount (_totalItemsCount, _pageItemsCount);
			if (pageIndex >= maxPageCount) {
				Debug.LogError ("TableGroup :: GetPageItemsCount :  (pageIndex >= maxPageCount), pageIndex = " + pageIndex + ", maxPageCount = " + maxPageCount);
				return 0;
			}

			int pageItemsCount = 0;
			// The last page holds the remainder: 23 items at 10 per page gives 10, 10 and 23 -
			// 2*10 = 3.
			if (pageIndex == maxPageCount - 1) {
				pageItemsCount = _totalItemsCount - (maxPageCount - 1) * _pageItemsCount;
			} else {
				pageItemsCount = _pageItemsCount;
			}

			return pageItemsCount;
		}

		IEnumerator ResetPageBuff (int currPageIndex)
		{
			// Cleared first so that a ChangePage started meanwhile waits for the new neighbours.
			_isFinishedResetPageBuff = false;
			int maxPageCount = GetMaxPageCount (_totalItemsCount, _pageItemsCount);

			// Neighbours are built only when the adjacent page is missing, so gaps further out are
			// not filled; pages within three that already exist are kept.
			if (!_pageDic.ContainsKey (currPageIndex + 1) && currPageIndex + 1 < maxPageCount) {
				// At page 4 of 10 with nothing around it, for example, pages 5, 6 and 7 are built
				// and filled, then 3, 2 and 1.
				for (int i = currPageIndex + 1; i < maxPageCount && i <= currPageIndex + 3; i++) {
					if (_pageDic.ContainsKey (i)) continue;
					yield return CreatePage (i);
					yield return UpdatePage (i);
				}
			}

			if (currPageIndex > 0 && !_pageDic.ContainsKey (currPageIndex - 1)) {
				for (int i = currPageIndex - 1; i >= 0 && i >= currPageIndex - 3; i--) {
					if (_pageDic.ContainsKey (i)) continue;
					yield return CreatePage (i);
					yield return UpdatePage (i);
				}
			}

			_isFinishedResetPageBuff = true;
			yield return null;
		}

		bool _isFinishedResetPageBuff = false;
		bool _isInUpdatePage = false;


		void SetRangPageVisible ()
		{
			int maxPageCount = GetMaxPageCount (_totalItemsCount, _pageItemsCount);
			// Built pages within the page count are shown, the rest hidden.
			foreach (var data in _pageDic) {
				data.Value.gameObject.SetActive (data.Key < maxPageCount);
			}
		}
	}
}
