/*
 * A click on the item moves the PageView to its pageIndex, unless that page is already current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FighterPageItem : MonoBehaviour, IPointerClickHandler
{
    public int pageIndex;
    public PageView pageView;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (pageView.getCurrentPageIndex() != pageIndex)
        {
            pageView.pageTo(pageIndex);
        }
    }
    
}
