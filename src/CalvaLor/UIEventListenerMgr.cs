/*
 * Static helpers that attach, enable, clear and remove PointerEventListener components on
 * GameObjects, plus shared drag thresholds and screen size. Registering reuses an existing
 * listener of type T, so repeated calls stack callbacks on one component. Removal destroys
 * components, while ClearEventCallBack keeps the component and drops only its callbacks.
 */
using System;
using UnityEngine.UI;

namespace CalvaLor
{
	using UnityEngine;
	public class UIEventListenerMgr
	{
		public static float LimitClickTime  = 1.0f;

		/// <summary>X方向移动多微小距离被判定为拖动</summary>
		private static float _limitDragLengthX = 20f / 1920f;
		/// <summary>Y方向移动多微小距离被判定为拖动</summary>
		private static float _limitDragLengthY = 15f / 1080f;
		/// <summary>对于拖动最重要的判定：距离的多少</summary>
		public static float LimitDragLenghtX
		{
			get {return _limitDragLengthX;}
			set {_limitDragLengthX = value;}
		}
		/// <summary>
		/// Both thresholds start as ratios to a 1920 by 1080 reference, 20/1920 ≈ 0.0104 and
		/// 15/1080 ≈ 0.0139, and can be replaced through these setters.
		/// </summary>
		public static float LimitDragLenghtY
		{
			get {return _limitDragLengthY;}
			set {_limitDragLengthY = value;}
		}

		/// <summary>
		/// These fields are overwritten on every read of ScreenWidth and ScreenHeight, so the
		/// values captured at type initialization only last until the first read.
		/// </summary>
		private static float _screenWidth	= Screen.width;
		private static float _screenHeight	= Screen.height;

		public static float ScreenWidth
		{
			get
			{
				_screenWidth = Screen.width;
				// A zero size falls back to the 1920 by 1080 reference.
				if (_screenWidth == 0)
					_screenWidth = 1920f;
				return _screenWidth;
			}
		}

		public static float ScreenHeight
		{
			get
			{
				_screenHeight = Screen.height;
				if (_screenHeight == 0)
					_screenHeight = 1080f;
				return _screenHeight;
			}
		}

		/// <summary>注册某种事件 </summary>
		public static void RegisterEventListener<T>(GameObject go ,PointerEventListener.EventListenerDeleg callBack, ScrollRect scrollrect=null) where T : PointerEventListener
		{
			// A null go makes AddEventListener return null, so the call does nothing.
			var entry = AddEventListener<T>(go);
			if (entry != null)
			{
				// A null scrollrect skips SetScrollRect, leaving whatever scroll rect the
				// component already had.
				if (scrollrect != null)
				{
					entry.SetScrollRect(scrollrect);
				}
				entry.AddEventCBFunc(callBack);
			}
		}

		/// <summary>创建事件监听的对象</summary>
		private static T AddEventListener<T>(GameObject go) where T : PointerEventListener
		{
			if (go != null)
			{
				var entry = go.GetComponent<T>();
				if (entry == null)
				{
					entry = go.AddComponent<T>();
				}
				return entry;
			}
			return null;
		}

		public static void SetEnableEventListener<T>(GameObject go, bool enable) where T : PointerEventListener
		{
			if (go != null)
			{
				// A missing component is not added here and nothing happens.
				var entry = go.GetComponent<T>();
				if (entry != null)
				{
					entry.enabled = enable;
				}
			}
		}

		/// <summary>移除某种事件监听 </summary>
		public static void RemoveEventListener<T>(GameObject go) where T : PointerEventListener
		{
			if (go != null)
			{
				var entry = go.GetComponent<T>();
				if (entry != null)
				{
					// DestroyImmediate removes the component at once rather than at frame end, so
					// a following GetComponent<T> no longer finds it.
					UnityEngine.Object.DestroyImmediate(entry);
				}
			}
		}

		//清楚所有的事件回调方法
		public static void ClearEventCallBack<T>(GameObject go) where T : PointerEventListener
		{
			Type t = typeof (T);
			if (go != null)
			{
				var entry = go.GetComponent<T>();
				if (entry != null)
				{
					entry.RemoveEventALLCBF();
				}
			}
		}

		/// <summary>移除某个物体上绑定的所有事件监听</summary>
		public static void ClearAllEventListener(GameObject go)
		{
			if (go != null)
			{
				// Asking for the base type also returns every derived listener type, so all kinds
				// are removed in one pass.
				PointerEventListener[] entryListArr = go.GetComponents<PointerEventListener>();
				for (int i=0;i<entryListArr.Length;i++)
				{
					if (entryListArr[i] != null)
					{
						UnityEngine.Object.DestroyImmediate(entryListArr[i]);
					}
				}
			}
		}
	}
}
