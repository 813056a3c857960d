/*
 * Relays every drag-related EventSystem callback, from potential-drag setup through begin, drag,
 * drop and end, to binder.proxy with the same event data, adding no logic of its own. Each call
 * needs binder and its proxy to exist at that moment.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelviVio.ScriptBinding
{
    public class DragEventNotifier : EventNotifier, IBeginDragHandler, IDragHandler, IDropHandler, IEndDragHandler, IInitializePotentialDragHandler
    {
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            binder.proxy.OnInitializePotentialDrag(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            binder.proxy.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            binder.proxy.OnDrag(eventData);
        }

        public void OnDrop(PointerEventData eventData)
        {
            binder.proxy.OnDrop(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            binder.proxy.OnEndDrag(eventData);
        }
    }
}
