/*
 * Runs the standard UI graphic raycast and then rewrites only the results it appended, leaving
 * entries from earlier raycasters untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace WelviVio
{
    /// <summary>
    /// UI射线
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class TKGraphicRaycaster: GraphicRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int startIndex = resultAppendList.Count;
            base.Raycast(eventData, resultAppendList);
            for (int i = startIndex; i < resultAppendList.Count ; ++i)
            {
                // Distance is multiplied by 10000 and truncated to a whole number, so 0.12345
                // becomes 1234 and differences below 0.0001 compare as equal. Fields not copied,
                // such as worldPosition, take their default values.
                resultAppendList[i] = new RaycastResult()
                {
                    gameObject = resultAppendList[i].gameObject,
                    module = resultAppendList[i].module,
                    distance = (int)(resultAppendList[i].distance*10000),
                    screenPosition = resultAppendList[i].screenPosition,
                    index = resultAppendList[i].index,
                    depth = resultAppendList[i].depth,
                    sortingLayer = resultAppendList[i].sortingLayer,
                    sortingOrder = resultAppendList[i].sortingOrder
                };
            }
        }
    }
}
