/*
 * Relays pointer click, down, up, enter, exit and scroll callbacks from the EventSystem to
 * binder.proxy with the same event data, adding no logic of its own. Which callbacks arrive still
 * depends on the EventSystem raycasting onto this object, and each forward needs binder and its
 * proxy to be present.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelviVio.ScriptBinding
{
    public class PointerEventNotifier : EventNotifier, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IScrollHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            binder.proxy.OnPointerClick(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            binder.proxy.OnPointerDown(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            binder.proxy.OnPointerUp(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            binder.proxy.OnPointerEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            binder.proxy.OnPointerExit(eventData);
        }

        public void OnScroll(PointerEventData eventData)
        {
            binder.proxy.OnScroll(eventData);
        }
    }
}
