/*
 * A pop-up panel that closes itself through its back button and hands its entry settings to the
 * FighterPanelMgr found under its loaded UI.
 */
using CalvaLor;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.UI;

namespace BaaBaaPlane.Stage
{
    public class FighterPanel : PopLayout
    {
        /// <summary>
        /// Both entry fields are set by the caller before the panel loads; -1 means no explicit
        /// starting page.
        /// </summary>
        public bool isEntryFromBalance = false;
        public int entryPageIndex = -1;

        public FighterPanel(string assetBundle, string resName, string id, bool mode, bool isSystemDlg) :
            base(assetBundle, resName, id, mode, isSystemDlg)
        {
        }

        [UIObject("back_btn")] private Button backBtn { get; set; }

        public override void NotifyLoaded()
        {
            base.NotifyLoaded();
            backBtn.onClick.AddListener(OnBackBtn);

            // The copy must happen before FighterPanelMgr.InitUI runs from Start, since that is
            // where both values are read.
            var fighterPanelMgr = uiPanel.GetComponentInChildren<FighterPanelMgr>();
            fighterPanelMgr.entryPageIndex = entryPageIndex;
            fighterPanelMgr.isEntryFromBalance = isEntryFromBalance;
        }

        private void OnBackBtn()
        {
            dispose();
        }

    }
}
