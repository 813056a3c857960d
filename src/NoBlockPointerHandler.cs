using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 不阻挡事件传播的点击控件
/// </summary>
[RequireComponent(typeof(Graphic))]
public class NoBlockPointerHandler : MonoBehaviour
{
	public Graphic graphic
	{
		get
		{
			if (!_graphic)
			{
				_graphic = GetComponent<Graphic>();
			}
			return _graphic;
		}
	}
	private Graphic _graphic;

	/// <summary>
	/// 对应UI系统中的EventSystem
	/// </summary>
	public EventSystem eventSystem
	{
		get
		{
			if (!_eventSystem)
			{
				_eventSystem = FindObjectOfType<EventSystem>();
			}
			return _eventSystem;
		}
	}
	private EventSystem _eventSystem;

	/// <summary>
	/// 对应 eventSystem 中的PointerEvent
	/// </summary>
	public PointerEventData pointerData
	{
		get
		{
			var events = this.eventSystem;
			if (events == null)
			{
				_pointerData = null;
				return null;
			}
			// Rebuilt when the input module changes, because the event data is bound to one
			// EventSystem.
			if (_pointerData == null || _pointerData.currentInputModule != events.currentInputModule)
			{
				_pointerData = new PointerEventData(events);
			}
			return _pointerData;
		}
	}
	private PointerEventData _pointerData;


	// 搜索结果缓存
	private List<RaycastResult> tempResult = new List<RaycastResult>();

	private void Start()
	{
		// disable raycast target for this UI element itself.
		graphic.raycastTarget = false;
	}

	protected virtual void OnNoBlockPointerUp()
	{
	}
	protected virtual void OnNoBlockPointerMove()
	{
	}
	protected virtual void OnNoBlockPointerDown()
	{
	}

	private void ProcessPointer(PointerEventData.FramePressState state, Vector3 position)
	{
		// Get the current state of PointerEvent on the EventSystem side.
		pointerData.Reset();
		pointerData.position = position;  // Update position

		// Raycasting is enabled only for this query, so normal UI events pass through this
		// Graphic.
		graphic.raycastTarget = true; // Temparary enable raycast 
		eventSystem.RaycastAll(pointerData, tempResult);
		graphic.raycastTarget = false; // Disable raycast

		// Is the ray come this button?
		for (int i = 0; i < tempResult.Count; i++)
		{
			// Fires if this object is hit at any depth, even under other UI.
			if (tempResult[i].gameObject == gameObject) // There is no event blocking. The ray is passing through.
			{
				// Finally, we can execute the pointer control.
				if (state == PointerEventData.FramePressState.Pressed)
				{
					OnNoBlockPointerDown();
				}
				else if (state == PointerEventData.FramePressState.Released)
				{
					OnNoBlockPointerUp();
				}
				else if (state == PointerEventData.FramePressState.PressedAndReleased)
				{
					OnNoBlockPointerDown();
					OnNoBlockPointerUp();
				}
				else if (state == PointerEventData.FramePressState.NotChanged)
				{
					OnNoBlockPointerMove();
				}

				// Only the first match counts, so callbacks run at most once per frame.
				break;
			}
		}
	}

	private void Update()
	{
		// UI系统中的EventSystem不会再接受输入.
		// 需要在这里监听输入事件来手动的进行相应的操作.

		if (Input.mousePresent) // Mouse Input
		{
			if (Input.GetMouseButtonDown(0))
			{
				ProcessPointer(PointerEventData.FramePressState.Pressed, Input.mousePosition);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				ProcessPointer(PointerEventData.FramePressState.Released, Input.mousePosition);
			}
			else if (Input.GetMouseButton(0))
			{
				ProcessPointer(PointerEventData.FramePressState.NotChanged, Input.mousePosition);
			}
		}
		else // Very simple touch input.
		{
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				// This is not an else branch, so Moved and Stationary still fall through to the
				// Began and Ended checks, which cannot match them.
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					ProcessPointer(PointerEventData.FramePressState.NotChanged, touch.position);
				}
				if (touch.phase == TouchPhase.Began)
				{
					ProcessPointer(PointerEventData.FramePressState.Pressed, touch.position);
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					ProcessPointer(PointerEventData.FramePressState.Released, touch.position);
				}
			}
		}
	}
}
