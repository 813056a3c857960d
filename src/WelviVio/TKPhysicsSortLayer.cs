/*
 * Holds sorting layer and order values that TKPhysicsRaycaster reads for physics hits.
 */
using UnityEngine;
namespace WelviVio
{
    /// <summary>
    ///  物理组件排序
    /// </summary>
    public class TKPhysicsSortLayer : MonoBehaviour
    {
        public int sortingLayer;
        public int sortingOrder;
    }
}
