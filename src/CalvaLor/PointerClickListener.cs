using UnityEngine.EventSystems;

namespace CalvaLor
{
	/// <summary>
	/// Forwards click events to the registered callbacks.
	/// </summary>
	public class PointerClickListener : PointerEventListener, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
			NotifyEventCBFunc(eventData);
		}
	}
}
