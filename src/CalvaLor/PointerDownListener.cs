using UnityEngine.EventSystems;

namespace CalvaLor
{
	/// <summary>
	/// Forwards pointer-down events to the registered callbacks.
	/// </summary>
	public class PointerDownListener : PointerEventListener, IPointerDownHandler
	{
		public void OnPointerDown(PointerEventData eventData)
		{
			NotifyEventCBFunc(eventData);
		}
	}
}
