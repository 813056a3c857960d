/*
 * Runs the standard physics raycast from this camera, then rewrites each newly appended hit. The
 * sorting layer and order of each hit come from a TKPhysicsSortLayer on the hit object, so those
 * values take part in how hits from different raycasters are ordered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace WelviVio.UIBase
{
    /// <summary>
    /// 物理组件ui按钮不生效的问题
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class TKPhysicsRaycaster: PhysicsRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int startIndex = resultAppendList.Count;
            base.Raycast(eventData, resultAppendList);
            for (int i = startIndex; i < resultAppendList.Count ; ++i)
            {
                // GetComponent looks only at the hit object itself, not its parents; without the
                // component, both values stay 0.
                TKPhysicsSortLayer tkPhysicsSortLayer = resultAppendList[i].gameObject.GetComponent<TKPhysicsSortLayer>();
                int sortOrder = 0;
                int sortLayer = 0;
                if (tkPhysicsSortLayer != null)
                {
                    sortOrder = tkPhysicsSortLayer.sortingOrder;
                    sortLayer = tkPhysicsSortLayer.sortingLayer;
                }
                // Distance is scaled by 10000 and truncated, as in TKGraphicRaycaster, and depth
                // is set to 0 for every physics hit.
                resultAppendList[i] = new RaycastResult()
                {
                    gameObject = resultAppendList[i].gameObject,
                    module = resultAppendList[i].module,
                    distance = (int)(resultAppendList[i].distance*10000),
                    worldPosition = resultAppendList[i].worldPosition,
                    worldNormal = resultAppendList[i].worldNormal,
                    screenPosition = resultAppendList[i].screenPosition,
                    index = resultAppendList[i].index,
                    depth = 0,
                    sortingLayer = sortLayer,
                    sortingOrder = sortOrder,
                };
            }
        }
    }
}
