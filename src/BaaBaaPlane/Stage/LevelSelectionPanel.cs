/*
 * Positions the level map when the level-selection popup finishes loading, and closes the popup
 * from the back button. The scroll content's vertical offset is chosen from the highest unlocked
 * level index, so the map opens near the newest level.
 */
using BaaBaaPlane;
using Firebase.Analytics;
using CalvaLor;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.UI;

namespace BaaBaaPlane.Stage
{
    public class LevelSelectionPanel : PopLayout
    {
        public LevelSelectionPanel(string assetBundle, string resName, string id, bool mode, bool isSystemDlg) : base(assetBundle, resName, id, mode, isSystemDlg)
        {

        }
        #region ui object
        //组件 back_btn中拖拽脚本生成
        [UIObject("back_btn")]
        Button backBtn { get; set; }
        //组件 scroll_content中拖拽脚本生成
        [UIObject("scroll_content")]
        RectTransform scrollContent { get; set; }
        #endregion
        /// <summary>
        /// Runs after base.NotifyLoaded has bound the [UIObject] properties, so backBtn and
        /// scrollContent can be used from here on.
        /// </summary>
        public override void NotifyLoaded()
        {
            base.NotifyLoaded();

            backBtn.onClick.AddListener(onBackBtn);

            // Higher unlock indices give lower y offsets: index 4 puts the content at y 1380, and
            // 8 or 9 put it at 0. Any other value, including 0 or 10, falls back to the index 1
            // position of 2460.
            switch (UserDataMgr.Instance.GetCurUnlockLevelIndex())
            {
                case 1:
                    scrollContent.localPosition = new Vector3(0f, 2460f);
                    break;
                case 2:
                    scrollContent.localPosition = new Vector3(0f, 2100f);
                    break;
                case 3:
                    scrollContent.localPosition = new Vector3(0f, 1800f);
                    break;
                case 4:
                    scrollContent.localPosition = new Vector3(0f, 1380f);
                    break;
                case 5:
                    scrollContent.localPosition = new Vector3(0f, 1020f);
                    break;
                case 6:
                    scrollContent.localPosition = new Vector3(0f, 666f);
                    break;
                case 7:
                    scrollContent.localPosition = new Vector3(0f, 260f);
                    break;
                case 8:
                    scrollContent.localPosition = new Vector3(0f, 0f);
                    break;
                case 9:
                    scrollContent.localPosition = new Vector3(0f, 0f);
                    break;
                default:
                    scrollContent.localPosition = new Vector3(0f, 2460f);
                    break;
            }
        }
        public void onBackBtn()
        {
            dispose();
        }
    }
}
