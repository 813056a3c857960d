/*
 * Passes each pointer-up event to the inherited NotifyEventCBFunc.
 */
using UnityEngine.EventSystems;

namespace CalvaLor
{
	public class PointerUpListener : PointerEventListener, IPointerUpHandler
	{
		public void OnPointerUp(PointerEventData eventData)
		{
			NotifyEventCBFunc(eventData);
		}
	}
}
