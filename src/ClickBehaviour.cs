/*
 * Lets any GameObject take click callbacks: registering adds the component when absent, and
 * removing the last callback destroys it. Clicks pass the object and the event data to every
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickBehaviour : MonoBehaviour, IPointerClickHandler
{
    protected Action<GameObject, BaseEventData> _clickCB;

    public static void RegisterEventListener(GameObject go, Action<GameObject, BaseEventData> cb)
    {
        var ths = go.GetComponent<ClickBehaviour>();

        if (ths == null)
        {
            ths = go.AddComponent<ClickBehaviour>();
        }

        ths._clickCB += cb;
    }

    public static void UnRegisterEventListener(GameObject go, Action<GameObject, BaseEventData> cb)
    {
        var ths = go.GetComponent<ClickBehaviour>();

        if (ths == null) return;

        ths._clickCB -= cb;

        // Once no callbacks are left, the component is removed.
        if (ths._clickCB == null)
        {
            Destroy(ths);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_clickCB != null)
        {
            _clickCB(gameObject, eventData);
        }
    }
}
