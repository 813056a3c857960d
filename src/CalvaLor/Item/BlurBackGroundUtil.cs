using System.Collections.Generic;
using UnityEngine;

namespace CalvaLor.Item
{
    /// <summary>
    /// Keeps a PopManager's blur layer: one full-screen object under its pop root, placed just
    /// beneath the top-most dialog that wants a blurred background, hidden when none is left.
    /// </summary>
    public static class BlurBackGroundUtil
    {
        const string BlurPrefabPath = "Prefabs/BlurBG";

        public static void LoadBlurPrefab(PopManager popManager)
        {
            GameObject prefab = Resources.Load<GameObject>(BlurPrefabPath);
            GameObject blurBG = Object.Instantiate(prefab);
            blurBG.name = prefab.name;
            blurBG.SetActive(false);
            blurBG.transform.SetParent(popManager.PopRoot, false);
            popManager._blurBG = blurBG;
            popManager.blur = blurBG.GetComponent<BlurBackground>();
            popManager.blur.Init();
        }

        /// <summary>
        /// Called after popLayout joined the list. Only a dialog that lands on top of every other
        /// blurred one moves the layer; the picture behind is captured when the layer appears.
        /// </summary>
        public static void CreateBlurMask(GameObject blurBG, List<PopLayout> popList, PopLayout popLayout, PopManager popManager)
        {
            if (blurBG == null || TopBlurLayout(popList) != popLayout)
            {
                return;
            }

            if (!blurBG.activeSelf && popManager.blur != null)
            {
                popManager.blur.Render();
                popManager.blur.Blur1();
                popManager.blur.isBlurred = true;
            }
            PlaceUnder(blurBG, popLayout);
            blurBG.SetActive(true);
        }

        /// <summary>
        /// Called after a dialog left the list: the layer goes under the blurred dialog now on top,
        /// or is hidden.
        /// </summary>
        public static void RemoveBlurMask(GameObject blurBG, List<PopLayout> popList, PopManager popManager)
        {
            if (blurBG == null)
            {
                return;
            }

            PopLayout top = TopBlurLayout(popList);
            if (top == null)
            {
                blurBG.SetActive(false);
                if (popManager.blur != null)
                {
                    popManager.blur.isBlurred = false;
                }
            }
            else
            {
                PlaceUnder(blurBG, top);
            }
        }

        static PopLayout TopBlurLayout(List<PopLayout> popList)
        {
            for (int i = popList.Count - 1; i >= 0; i--)
            {
                if (popList[i].isBlurBackGround && popList[i].layout_GameObject != null)
                {
                    return popList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the layer to the sibling slot right below the layout. Example: layer at 0, layout
        /// at 3 gives layer 2, layout 3; layer at 3, layout at 1 gives layer 1, layout 2.
        /// </summary>
        static void PlaceUnder(GameObject blurBG, PopLayout popLayout)
        {
            Transform layout = popLayout.layout_GameObject.transform;
            if (layout.parent != blurBG.transform.parent)
            {
                return;
            }
            int index = layout.GetSiblingIndex();
            int blurIndex = blurBG.transform.GetSiblingIndex();
            blurBG.transform.SetSiblingIndex(blurIndex < index ? index - 1 : index);
        }
    }
}
