using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 翻页视图
/// A horizontal ScrollRect whose content holds one child per page. After a drag or a pageTo it
/// glides to one page and, once there, reports that page through OnPageChanged, also when it
/// settles back on the page it left.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class PageView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// How fast the view glides to its page: the share of the remaining distance covered per
    /// second.
    /// </summary>
    public float speed = 10f;

    /// <summary>
    /// Share of a page that a drag has to move to turn to the neighbouring page.
    /// </summary>
    public float sensitivity = 0.2f;

    public Action<int> OnPageChanged;
    public Action OnBeginDraged;

    private ScrollRect scrollRect;
    private int currentPageIndex = -1;
    private float targetPosition;
    private bool isDragging;
    private bool isSettling;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    private int PageCount
    {
        get { return scrollRect.content.childCount; }
    }

    private float PagePosition(int pageIndex)
    {
        return PageCount > 1 ? (float)pageIndex / (PageCount - 1) : 0f;
    }

    public int getCurrentPageIndex()
    {
        return currentPageIndex;
    }

    /// <summary>
    /// The first page is shown at once; later pages are glided to.
    /// </summary>
    public void pageTo(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, PageCount - 1);
        bool isFirstPage = currentPageIndex < 0;
        currentPageIndex = pageIndex;
        targetPosition = PagePosition(pageIndex);
        isSettling = true;
        if (isFirstPage)
        {
            scrollRect.horizontalNormalizedPosition = targetPosition;
        }
    }

    private void Update()
    {
        if (isDragging || !isSettling)
        {
            return;
        }

        float position = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targetPosition, Mathf.Min(1f, speed * Time.deltaTime));
        if (Mathf.Abs(position - targetPosition) < 0.001f)
        {
            scrollRect.horizontalNormalizedPosition = targetPosition;
            isSettling = false;
            if (OnPageChanged != null)
            {
                OnPageChanged(currentPageIndex);
            }
            return;
        }
        scrollRect.horizontalNormalizedPosition = position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        isSettling = false;
        if (OnBeginDraged != null)
        {
            OnBeginDraged();
        }
    }

    /// <summary>
    /// Settles on the nearest page; a drag shorter than half a page but longer than sensitivity
    /// still turns to the neighbour in the drag's direction.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        if (PageCount < 2)
        {
            pageTo(0);
            return;
        }

        float pages = scrollRect.horizontalNormalizedPosition * (PageCount - 1);
        int pageIndex = Mathf.RoundToInt(pages);
        float moved = pages - Mathf.Max(currentPageIndex, 0);
        if (pageIndex == currentPageIndex && Mathf.Abs(moved) > sensitivity)
        {
            pageIndex += moved > 0 ? 1 : -1;
        }
        pageTo(pageIndex);
    }
}
