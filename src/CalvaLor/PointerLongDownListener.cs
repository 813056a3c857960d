/*
 * Detects a long press. Pointer down starts a timer that Update advances each frame, and once it
 * passes LimitClickTime the callbacks are notified once with the latest event data, unless the
 * drag has moved past the screen-fraction limits. Pointer up or the end of a drag stops the timer.
 * Drag events are also forwarded to _scrollRect when one is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CalvaLor
{
	public class PointerLongDownListener : PointerEventListener, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
	{
		private bool _isPointerDown;
		private bool _isOutLimit;
		private Vector2 _beginDragPointer;
		private float _pointerDownTimePassed;
		private PointerEventData _pointerEventData;
		/// <summary>
		/// These values are copied from UIEventListenerMgr when the component is created, so later
		/// changes there are not seen.
		/// </summary>
		private float DEFAULT_CLICK_TIME = UIEventListenerMgr.LimitClickTime;
		private float _screenWidth = UIEventListenerMgr.ScreenWidth;
		private float _screenHeight = UIEventListenerMgr.ScreenHeight;

		public void OnPointerDown(PointerEventData eventData)
		{
			_isPointerDown = true;
			_isOutLimit = false;
			_pointerDownTimePassed = 0;
			_pointerEventData = eventData;
		}
		
		public void OnPointerUp(PointerEventData eventData)
		{
			if (_isPointerDown) 
			{
				_isPointerDown = false;
			}
		}
		
		public void OnBeginDrag(PointerEventData eventData)
		{
			_pointerEventData = eventData;
			_isOutLimit = false;
			if (null != _scrollRect) 
			{
				_scrollRect.OnBeginDrag(eventData);
			}
			_beginDragPointer = eventData.position;
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			_pointerEventData = eventData;
			if (null != _scrollRect) 
			{
				_scrollRect.OnDrag(eventData);
			}
			if (!_isOutLimit) 
			{
				// Movement is measured as a fraction of screen size; with a width of 1000 and an X
				// limit of 0.05, more than 50 pixels of horizontal drag sets the flag.
				if (System.Math.Abs(eventData.position.x - _beginDragPointer.x) / _screenWidth > UIEventListenerMgr.LimitDragLenghtX ||
					System.Math.Abs(eventData.position.y - _beginDragPointer.y) / _screenHeight > UIEventListenerMgr.LimitDragLenghtY) 
				{
					_isOutLimit = true;
				}
			}
		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
			_pointerEventData = eventData;
			if (null != _scrollRect) 
			{
				_scrollRect.OnEndDrag(eventData);
			}
			_isPointerDown = false;
		}

		private void Update()
		{
			if (_isPointerDown) 
			{
				_pointerDownTimePassed += Time.deltaTime;
				
				if (_pointerDownTimePassed > DEFAULT_CLICK_TIME &&
					!_isOutLimit) 
				{
					NotifyEventCBFunc(_pointerEventData);
					// Clearing the flag makes the event fire only once per press.
					_isPointerDown = false;
				}
			}
		}
	}
}
