using CalvaLor;
using UnityEngine;

namespace BaaBaaPlane
{
    public static class GameUtil
    {
        /// <summary>
        /// Destroys every child of parent (at the end of the frame); a null parent is ignored.
        /// </summary>
        public static void DestroyChildren(this Transform parent)
        {
            if (parent == null)
            {
                return;
            }
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static IStage GetCurrentStage()
        {
            return SystemManager.getInstance().GetStage();
        }
    }
}
