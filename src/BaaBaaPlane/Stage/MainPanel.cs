/*
 * Drives the home screen. On Start it plays or skips the logo animation, then reveals the normal
 * UI and wires its buttons. Half a second later, on the first entry only, it shows at most one
 * launch prompt. Timing runs through Unity's Invoke with method names as strings, so ShowNormalUI
 * and ShowLauchItems must keep those exact names. The prompts read Env.ServerConfig and store what
 * was shown in UserDataMgr, so neither a rate request nor a launch hint repeats. The three buttons
 * open the fighter popup, open the settings popup or show a coming-soon tip, and each logs a
 * Firebase event.
 */
using BaaBaaPlane;
using WelviVio;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using CalvaLor;
using CalvaLor.Item;
using BaaBaaPlane.ResConfig;
using Firebase.Analytics;

namespace BaaBaaPlane.Stage
{
    public class MainPanel : MonoBehaviour
    {
        public Button fighterBtn;
        public Button leaderBoardBtn;
        public Button settingBtn;

        public GameObject normalUIRoot;

        public GameObject levelSelectRes;
        public SkeletonGraphic logoAnim;
        public Transform startBtn;
        public void Start()
        {
            // This branch hides the logo, moves the start button to y 0 and shows the UI at once.
            // On the first entry the UI instead waits 2.3 seconds for the logo animation.
            // Otherwise the logo plays while the UI appears immediately.
            if (Env.Build.IsInReview())
            {
                logoAnim.gameObject.SetActive(false);
                startBtn.localPosition = new Vector3(startBtn.localPosition.x, 0f, startBtn.localPosition.z);
                ShowNormalUI();
            }
            else if (UserDataMgr.Instance.isFirstEntryMainPanel)
            {
                TKAudioPlayManager.instance.Play("audio|logo");
                logoAnim.AnimationState.SetAnimation(0, "animation", false);
                logoAnim.GetComponent<CanvasGroup>().alpha = 1;
                Invoke("ShowNormalUI", 2.3f);
            }
            else
            {
                TKAudioPlayManager.instance.Play("audio|logo");
                logoAnim.AnimationState.SetAnimation(0, "animation", false);
                logoAnim.GetComponent<CanvasGroup>().alpha = 1;
                ShowNormalUI();
            }
        }

        void ShowNormalUI()
        {
            normalUIRoot.SetActive(true);
            InitUI();
            Invoke("ShowLauchItems", 0.5f);
        }

        void ShowLauchItems()
        {
            // Clearing isFirstEntryMainPanel makes this a once-only check. A launch count of 2
            // asks for a rating, 3 or more tries the launch hint, and lower counts show nothing.
            if (UserDataMgr.Instance.isFirstEntryMainPanel)
            {
                UserDataMgr.Instance.isFirstEntryMainPanel = false;

                var curLaunchCount = UserDataMgr.Instance.GetCurLaunchCount();
                if (curLaunchCount == 2)
                {
                    ChekRate();
                }
                else if (curLaunchCount >= 3)
                {
                    ChekLaunchHint();
                }
            }
        }

        void InitUI()
        {
            fighterBtn.onClick.AddListener(onFighterBtn);
            leaderBoardBtn.onClick.AddListener(onLeaderBoardBtn);
            settingBtn.onClick.AddListener(onSettingBtn);
        }

        void ChekRate()
        {
            // No rate prompt is shown when the server turns rateHint off, under the same build
            // check used in Start, or when the stored rated version equals the current build
            // version.
            if (!Env.ServerConfig.rateHint || Env.Build.IsInReview()) return;

            if (UserDataMgr.Instance.GetRatedVersion() == Env.Build.Version) return;

            GameObject go = new GameObject("RateTool");
            var rateTool = go.AddComponent<RateTool>();

            rateTool.GotoRate();
        }

        void ChekLaunchHint()
        {
            // A hint ID of -1 turns the launch hint off. Otherwise the hint shows only when the
            // server ID differs from the last stored one. The new ID is saved right after the
            // dialog opens, so each hint appears once.
            if (Env.ServerConfig.lauchHintID == -1)
            {
                return;
            }

            var launchHintID = UserDataMgr.Instance.GetLaunchHintID();

            if (launchHintID == Env.ServerConfig.lauchHintID)
            {
                return;
            }
            var isSingleBtn = true;
            System.Action confirmHandle = null;
            // A URL longer than 5 characters switches to a two-button dialog whose confirm opens
            // that URL. Shorter values keep a single button with no confirm handler.
            if (Env.ServerConfig.lauchHintUrl.Length > 5)
            {
                isSingleBtn = false;
                confirmHandle = LaunchHintConfirm;
            }

            var hintStr = Env.ServerConfig.lauchHintEN;

            // Only a Simplified Chinese system language gets the ZH text; every other language
            // gets EN.
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                hintStr = Env.ServerConfig.lauchHintZH;
            }

            DefaultDialogUtils.ShowTxtDialog(hintStr, !isSingleBtn, confirmHandle, null, true, true, isSingleBtn);

            UserDataMgr.Instance.UpdateLaunchHintID(Env.ServerConfig.lauchHintID);
        }

        void LaunchHintConfirm()
        {
            Application.OpenURL(Env.ServerConfig.lauchHintUrl);
        }

        public void onFighterBtn()
        {
            var fighterPanel = new FighterPanel("prefab/fighter", "fighter_panel", string.Empty, true, false);
            fighterPanel.isBlurBackGround = false;

            fighterPanel.isAlphaMask = true;

            fighterPanel.AlphaMask = 1f;
            fighterPanel.show();

            FirebaseAnalytics.LogEvent("click_home_fighter_btn");
        }

        void onSettingBtn()
        {
            var panel = new PopLayout("prefab/main", "setting_panel", string.Empty, false, true);
            panel.isBlurBackGround = true;
            panel.show();

            FirebaseAnalytics.LogEvent("click_home_setting_btn");
        }

        void onLeaderBoardBtn()
        {
            UIOverlay.Instance.ShowCommonTips(ScriptLocalization.Tips_Come_Soon, true);

            FirebaseAnalytics.LogEvent("click_home_leader_board_btn");
        }
    }
}
