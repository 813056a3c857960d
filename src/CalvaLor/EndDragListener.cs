using UnityEngine.EventSystems;

namespace CalvaLor
{
	/// <summary>
	/// Forwards end-of-drag events to the registered callbacks.
	/// </summary>
	public class EndDragListener : PointerEventListener, IEndDragHandler
	{
		public void OnEndDrag(PointerEventData eventData)
		{
			NotifyEventCBFunc(eventData);
		}
	}
}
