/*
 * Invokes every callback in the inherited _eventFuncs list with this GameObject and the selection
 * event.
 */
using UnityEngine.EventSystems;

namespace CalvaLor
{
	public class SelectListener : PointerEventListener, ISelectHandler
	{
		public void OnSelect(BaseEventData eventData)
		{
			for (int i = 0; i < _eventFuncs.Count; ++i) 
			{
				_eventFuncs[i].Invoke(gameObject, eventData);
			}
		}
	}
}
