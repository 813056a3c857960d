using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CalvaLor
{
	/// <summary>
	/// Base of the pointer listeners that UIEventListenerMgr puts on an object: each subclass takes
	/// one kind of EventSystems event and hands it to every registered callback.
	/// </summary>
	public class PointerEventListener : MonoBehaviour
	{
		public delegate void EventListenerDeleg(GameObject go, BaseEventData data);

		protected List<EventListenerDeleg> _eventFuncs = new List<EventListenerDeleg>();

		/// <summary>
		/// A scroll view underneath that should still get the drag events this listener takes.
		/// </summary>
		protected ScrollRect _scrollRect;

		public void SetScrollRect(ScrollRect scrollRect)
		{
			_scrollRect = scrollRect;
		}

		/// <summary>
		/// The same callback is kept once, so registering it again does not run it twice per event.
		/// </summary>
		public void AddEventCBFunc(EventListenerDeleg func)
		{
			if (func != null && !_eventFuncs.Contains(func))
			{
				_eventFuncs.Add(func);
			}
		}

		public void RemoveEventALLCBF()
		{
			_eventFuncs.Clear();
		}

		/// <summary>
		/// Runs over a copy, so a callback may add or remove callbacks, or destroy this object.
		/// </summary>
		protected void NotifyEventCBFunc(BaseEventData eventData)
		{
			EventListenerDeleg[] funcs = _eventFuncs.ToArray();
			for (int i = 0; i < funcs.Length; i++)
			{
				funcs[i](gameObject, eventData);
			}
		}
	}
}
