/*
 * Passes each pointer-exit event to the inherited NotifyEventCBFunc.
 */
using UnityEngine.EventSystems;

namespace CalvaLor
{
	public class PointerExitListener : PointerEventListener, IPointerExitHandler
	{
		public void OnPointerExit(PointerEventData eventData)
		{
			NotifyEventCBFunc(eventData);
		}
	}
}
