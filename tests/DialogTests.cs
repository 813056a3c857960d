// Main-screen dialogs (issue 4): exit, tips, settings, language, rate prompt, launch notice.
using System;
using System.Linq;
using System.Reflection;
using BaaBaaPlane;
using CalvaLor;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Config text in the served format; 103 is the version the rate prompt later stores in
        /// Rated_Version, and the false field keeps review mode off.
        /// </summary>
        const string NotInReview = "configVersion|103|false";

        /// <summary>A fresh data folder holding these launches already made, a served config, then boot to the main screen.</summary>
        static void Launch(string config = NotInReview, int launchesBefore = 0, string language = null)
        {
            TestBoot.FreshData(config);
            // Passing null removes the variable, so a language chosen by an earlier launch does
            // not carry over.
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", language);
            Engine.Reset();
            // The earlier launch count is written after the reset and before the boot, so the boot
            // counts this launch on top of it (1 before makes this the second launch).
            if (launchesBefore > 0) PlayerPrefs.SetInt("Cur_Launch_Count", launchesBefore);
            TestBoot.Boot();
            // Eight seconds is past the logo and the delayed normal_ui of a first entry, so the
            // main screen is fully up.
            Engine.Run(8f);
        }

        /// <summary>The same data folder in a new process, where Setting's static constructor loads the saved settings.</summary>
        static void Restart()
        {
            TestBoot.ResetStatics();
            // The static constructor runs once per process, so its Initialize is invoked by
            // reflection to reload the saved settings as a new process would.
            typeof(SettingBase<Setting>).GetMethod("Initialize", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            TestBoot.Boot();
            Engine.Run(8f);
        }

        static GameObject Find(string name) => TestBoot.Find(name);
        static void Tap(string name) { Engine.Tap(Find(name)); Engine.Run(0.5f); }
        /// <summary>
        /// Counts only objects active in the hierarchy, so a closed dialog that is merely hidden
        /// counts as gone.
        /// </summary>
        static int Count(string name) => Engine.AllGameObjects().Count(g => g.name == name && g.activeInHierarchy);
        static string Screen() => Engine.ScreenText();

        /// <summary>A finger tap at a screen point, on what lies there.</summary>
        static void TapAt(GameObject target, Vector2 point)
        {
            var data = new PointerEventData(EventSystem.current) { position = point };
            // The click is sent straight to the target with the given position and no raycast, so
            // the handler itself must judge from the point whether the tap fell inside a panel.
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            Engine.Run(0.5f);
        }

        [Fact]
        public void BackOpensOneExitDialogWhoseConfirmQuits()
        {
            Launch();
            Engine.Key("escape");
            Engine.Run(0.5f);
            Assert.Contains("content: Are you sure you want to quit the game?", Screen());
            // A second back press while the exit dialog is open must not stack another one.
            Engine.Key("escape");
            Engine.Run(0.5f);
            Assert.Equal(1, Count("text_dialog(Clone)"));

            Tap("cancel");
            Assert.Equal(0, Count("text_dialog(Clone)"));
            Assert.False(Engine.QuitRequested);

            Engine.Key("escape");
            Engine.Run(0.5f);
            Tap("confirm");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void LeaderboardShowsComingSoonTipThatLeaves()
        {
            Launch();
            Tap("leader_board_btn");
            Assert.Contains("common_tips: Coming soon!", Screen());
            // Two seconds later the tip has removed itself from the screen.
            Engine.Run(2f);
            Assert.DoesNotContain("common_tips", Screen());
        }

        [Fact]
        public void SettingsSwitchAndSaveAndHoldAfterRestart()
        {
            Launch();
            Tap("setting_btn");
            // Each "open" button switches its option off and is replaced by its "close"
            // counterpart; the left-hand button likewise swaps to the right-hand one, and each
            // choice is saved as 0.
            Tap("audio_open_btn");
            Tap("vibration_open_btn");
            Tap("left_hand_btn");
            Assert.NotNull(Find("audio_close_btn"));
            Assert.NotNull(Find("vibration_close_btn"));
            Assert.NotNull(Find("right_hand_btn"));
            Assert.False(TKAudioPlayManager.instance.canPlayBackMusic);
            Assert.False(TKAudioPlayManager.instance.canPlayEffectMusic);
            Assert.Equal(0, PlayerPrefs.GetInt("Setting.Music"));
            Assert.Equal(0, PlayerPrefs.GetInt("Setting.Vibration"));
            Assert.Equal(0, PlayerPrefs.GetInt("Setting.IsLeftSide"));

            // After a restart on the same data the saved choices hold, and tapping audio_close_btn
            // turns music back on.
            Restart();
            Assert.False(TKAudioPlayManager.instance.canPlayBackMusic);
            Tap("setting_btn");
            Assert.NotNull(Find("audio_close_btn"));
            Assert.Null(Find("audio_open_btn"));
            Assert.NotNull(Find("right_hand_btn"));
            Tap("audio_close_btn");
            Assert.True(TKAudioPlayManager.instance.canPlayBackMusic);

            Tap("language_btn");
            Assert.NotNull(Find("han_btn"));
        }

        [Fact]
        public void EachLanguageButtonSetsItsLanguage()
        {
            Launch();
            Tap("setting_btn");
            var buttons = new[] { "han_btn", "han2_btn", "jp_btn", "ko_btn", "en_btn", "es_btn", "ar_btn", "hi_btn", "fr_btn", "pt_btn", "ru_btn", "ms_btn" };
            // Runs parallel to buttons: the language name LocalizationManager reports after each
            // button is tapped.
            var names = new[] { "简体中文", "繁体中文", "日语", "韩语", "英语", "西班牙语", "阿拉伯语", "印地语", "法语", "葡萄牙语", "俄语", "马来语" };
            for (int i = 0; i < buttons.Length; i++)
            {
                Tap("language_btn");
                Tap(buttons[i]);
                Assert.Equal(names[i], LocalizationManager.CurrentLanguage);
                // Picking a language closes the language list but leaves the settings panel open.
                Assert.Null(Find("han_btn"));
                Assert.NotNull(Find("language_btn"));
                if (i == 0)
                {
                    // After the first pick the localized strings and the confirmation tip are in
                    // Simplified Chinese; after the fifth they are in English.
                    Assert.Equal("敬请期待！", ScriptLocalization.Tips_Come_Soon);
                    Assert.Contains("common_tips: 语言已切换。", Screen());
                }
                if (i == 4) Assert.Contains("common_tips: Language changed.", Screen());
            }
        }

        [Fact]
        public void RatePromptOnSecondLaunchAndRateButton()
        {
            const string config = NotInReview + ",rateReward|true|300,rateUrl|https://store.test/rate";
            // One earlier launch makes this the second, so the rate page opens by itself, version
            // 103 is recorded as rated and 300 gold is added to the starting 500, giving 800.
            Launch(config, launchesBefore: 1);
            Assert.Contains("https://store.test/rate", UnityEngine.Application.OpenedUrls);
            Assert.Equal(103, PlayerPrefs.GetInt("Rated_Version"));
            Assert.Equal(800, UserDataMgr.Instance.GetUserGold());

            // The rate button opens the page again but pays no second reward.
            Tap("rate_btn");
            Assert.Equal(2, UnityEngine.Application.OpenedUrls.Count(u => u == "https://store.test/rate"));
            Assert.Equal(800, UserDataMgr.Instance.GetUserGold());
        }

        [Fact]
        public void RatePromptOnlyWhenItsConditionsHold()
        {
            const string on = NotInReview + ",rateReward|true|300";
            // Each launch breaks one condition: a third launch, the reward switched off, review
            // mode on, and finally the current version already recorded as rated.
            Launch(on, launchesBefore: 2);
            Assert.Empty(UnityEngine.Application.OpenedUrls);
            Launch(NotInReview + ",rateReward|false|300", launchesBefore: 1);
            Assert.Empty(UnityEngine.Application.OpenedUrls);
            Launch("configVersion|103|true,rateReward|true|300", launchesBefore: 1);
            Assert.Empty(UnityEngine.Application.OpenedUrls);

            Launch(on);
            PlayerPrefs.SetInt("Rated_Version", 103);
            Restart();
            Assert.Empty(UnityEngine.Application.OpenedUrls);
        }

        [Fact]
        public void LaunchNoticeOncePerIdInItsLanguageWithItsLink()
        {
            // A notice entry: its id 7, the Chinese text, the English text and a link.
            const string config = NotInReview + ",lauchHint|7|今日更新|Update today|https://news.test/7";
            Launch(config, launchesBefore: 2);
            Assert.Contains("content: Update today", Screen());
            Assert.NotNull(Find("cancel"));
            // With a link the dialog shows cancel, and confirm moves aside to x = 138; confirming
            // opens the link and closes the dialog.
            Assert.Equal(138f, Find("confirm").transform.localPosition.x);
            Tap("confirm");
            Assert.Contains("https://news.test/7", UnityEngine.Application.OpenedUrls);
            Assert.Equal(0, Count("text_dialog(Clone)"));

            // On the same data, notice 7 has already been shown, so it does not come back.
            Restart();
            Assert.Equal(0, Count("text_dialog(Clone)"));

            // Launch starts a fresh data folder, so the notice shows again, now in its Chinese
            // text.
            Launch(config, launchesBefore: 2, language: "ChineseSimplified");
            Assert.Contains("content: 今日更新", Screen());
        }

        [Fact]
        public void NoticeWithoutLinkHasOnlyConfirm()
        {
            // The link field is empty, so only confirm is shown, centred at x = 0, and confirming
            // opens nothing.
            Launch(NotInReview + ",lauchHint|8|无链接|No link|", launchesBefore: 2);
            Assert.Contains("content: No link", Screen());
            Assert.Null(Find("cancel"));
            Assert.Equal(0f, Find("confirm").transform.localPosition.x);
            Tap("confirm");
            Assert.Equal(0, Count("text_dialog(Clone)"));
            Assert.Empty(UnityEngine.Application.OpenedUrls);
        }

        [Fact]
        public void OutsideTapClosesSettingsButNotTheExitDialog()
        {
            Launch();
            Engine.Key("escape");
            Engine.Run(0.5f);
            // A tap on the blurred background outside the exit dialog leaves it open.
            TapAt(Find("BlurBG"), new Vector2(10, 10));
            Assert.Equal(1, Count("text_dialog(Clone)"));
            Tap("cancel");

            Tap("setting_btn");
            // A point inside the settings panel keeps it open; one outside closes it and removes
            // the blur background with it.
            TapAt(Find("BlurBG"), new Vector2(320, 568));
            Assert.NotNull(Find("language_btn"));
            TapAt(Find("BlurBG"), new Vector2(10, 10));
            Assert.Null(Find("language_btn"));
            Assert.Null(Find("BlurBG"));
        }

        [Fact]
        public void ABlurredDialogGivesTheStageItsOwnCanvasGroupBack()
        {
            Launch();
            var root = ((BaseStage)SystemManager.getInstance().GetStage()).PanelMgr.UIRoot.gameObject;
            var group = root.AddComponent<CanvasGroup>();
            // The stage's own group is at 0.8; the blurred dialog hides the stage by setting alpha
            // to 0, and closing it gives the same component back its 0.8.
            group.alpha = 0.8f;
            CalvaLor.Item.DefaultDialogUtils.ShowTxtDialog("covering", true, null, null, false);
            Engine.Run(0.5f);
            Assert.Equal(0f, group.alpha);
            Tap("confirm");
            Assert.Same(group, root.GetComponent<CanvasGroup>());
            Assert.Equal(0.8f, group.alpha);
        }

        [Fact]
        public void SettingsLoadWhenTheSavedSettingVersionDiffers()
        {
            Launch();
            // A saved settings version of 5 differs from the current one, so the restart loads the
            // saved values: vibration stays off, the version is rewritten as 0 and music is
            // written as on (1).
            PlayerPrefs.SetInt("Setting.SettingVersion", 5);
            PlayerPrefs.SetInt("Setting.Vibration", 0);
            Restart();
            Assert.False(Setting.Vibration);
            Assert.Equal(0, PlayerPrefs.GetInt("Setting.SettingVersion"));
            Assert.Equal(1, PlayerPrefs.GetInt("Setting.Music"));
        }
    }
}
