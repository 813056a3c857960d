/*
 * Stretches a background RectTransform across its parent and widens it sideways past the safe area
 * on notched screens, saving the prior offsets so a switch back to Normal can restore them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor
{
    //safe area 显示页面和背景图
    public class ScreenBgScaler : SpecialScreenAdapter
    {
        Vector2 offsetMin_old;
        Vector2 offsetMax_old;

        public override void ProcessSpecialScreen(SpecialScreenType screenType, SafeArea safeArea)
        {
            if (screenType == SpecialScreenType.Normal)
            {
                RestoreBgScale();
            }
            else
            {
                SetupBgScale(safeArea);
            }
        }

        //这个实现有个问题，如果有多个地方使用了这个bg适配，那么就会有问题，必须配合绘布缩放比例设置为1比较好。
        public void SetupBgScale(SafeArea safeArea)
        {
            var  bgRectTran = base.gameObject.GetComponent<RectTransform>();
            bgRectTran.anchorMin = Vector2.zero;
            bgRectTran.anchorMax = Vector2.one;
            // With safe area 61/61 and saved offsets of zero, the result is offsetMin (-61, 0) and
            // offsetMax (61, 0), so the background extends 61 units past each side; a second call
            // without a restore saves the already widened values.
            offsetMin_old = bgRectTran.offsetMin;
            offsetMax_old = bgRectTran.offsetMax;
            bgRectTran.offsetMin = new Vector2( -safeArea.left + offsetMin_old.x,  offsetMin_old.y);
            bgRectTran.offsetMax = new Vector2(  safeArea.right + offsetMax_old.x, offsetMax_old.y);
        }

        public void RestoreBgScale()
        {
            var bgRectTran = base.gameObject.GetComponent<RectTransform>();
            bgRectTran.anchorMin = Vector2.zero;
            bgRectTran.anchorMax = Vector2.one;
            //复原
            bgRectTran.offsetMin = offsetMin_old;
            bgRectTran.offsetMax = offsetMax_old;
        }
    }
}
