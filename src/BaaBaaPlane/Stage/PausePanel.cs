/*
 * Pause popup with two choices. Resume resets Time.timeScale to 1 and closes the popup. End does
 * the same and then ends the current game through GameLogic.current.OnGameEnd with 0f.
 */
using BaaBaaPlane;
using CalvaLor;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.UI;

namespace BaaBaaPlane.Stage
{

    public class PausePanel : PopLayout
    {
        public PausePanel(string assetBundle, string resName, string id, bool mode, bool isSystemDlg) : base(assetBundle, resName, id, mode, isSystemDlg)
        {

        }
        #region ui object
        //组件 end_btn中拖拽脚本生成
        [UIObject("end_btn")]
        Button endBtn { get; set; }
        //组件 resume_btn中拖拽脚本生成
        [UIObject("resume_btn")]
        Button resumeBtn { get; set; }
        #endregion
        public override void NotifyLoaded()
        {
            base.NotifyLoaded();

            endBtn.onClick.AddListener(OnEndBtn);
            resumeBtn.onClick.AddListener(OnResumeBtn);
        }

        void OnEndBtn()
        {
            // Time.timeScale is set back to 1 before disposing, so play continues at normal speed
            // once the popup closes.
            Time.timeScale = 1;
            dispose();
            GameLogic.current.OnGameEnd(0f);
        }

        void OnResumeBtn()
        {
            Time.timeScale = 1;
            dispose();
        }
    }
}
