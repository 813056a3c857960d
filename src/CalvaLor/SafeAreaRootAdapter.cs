using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor
{
    //safe area 只显示页面
    public class SafeAreaRootAdapter : SpecialScreenAdapter
    {
        //记录页面初始的scale比例，如果后面更改绘布适配比例，需要更改这个
        public static float _matchWidthOrHeight = 1.0f;

        /// <summary>
        /// Normal restores the saved match and zero offsets. Any other type applies the safe area
        /// insets.
        /// </summary>
        public override void ProcessSpecialScreen(SpecialScreenType screenType, SafeArea safeArea)
        {
            if (screenType == SpecialScreenType.Normal)
            {
                RestoreRootScale();
            }
            else
            {
                SetupRootScale(safeArea);
            }
        }

        //逻辑改变比例为1，然后调节区域
        private void SetupRootScale(SafeArea safeArea)
        {
            var scaler = GetComponentInParent<CanvasScaler>();
            // The previous match value is saved in a static, so it is shared by every root
            // adapter. A second Setup call without a Restore in between finds 1 already set and
            // keeps the saved value.
            if (scaler.matchWidthOrHeight != 1.0f)
            {
                _matchWidthOrHeight = scaler.matchWidthOrHeight;
            }
            scaler.matchWidthOrHeight = 1.0f;

            var rt = base.gameObject.GetComponent<RectTransform>();
            // This insets the root horizontally by the safe area. With 61 on each side, the root
            // is 122 units narrower and centred.
            rt.offsetMin = new Vector2( safeArea.left,  0);
            rt.offsetMax = new Vector2(-safeArea.right, 0);
        }

        //还原，复位
        private void RestoreRootScale()
        {
            var scaler = GetComponentInParent<CanvasScaler>();
            scaler.matchWidthOrHeight = _matchWidthOrHeight;

            var rt = base.gameObject.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }
    }
}
