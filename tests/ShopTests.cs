// [shop] Fighters, level choice, level cost, shop and purchases, the gold bar and ads, from the main screen.
using System.Linq;
using BaaBaaPlane;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.TestBoot;

namespace Tests
{
    /// <summary>
    /// Each test boots afresh to the main screen and acts through taps; gold is read back through
    /// UserDataMgr, the same path the game uses.
    /// </summary>
    public class ShopTests
    {
        /// <summary>Boots to the main screen (optionally with a server config text) and sets the saved gold.</summary>
        static void MainScreen(int gold, string config = null)
        {
            TestBoot.FreshData(config);
            TestBoot.Boot();
            Engine.Run(8f);
            Assert.NotNull(Find("fighter_btn"));
            // Gold is written after the boot, so a test starts with exactly this amount.
            PlayerPrefs.SetInt(UserDefaults.User_Gold_Count, gold);
        }

        static int Gold => UserDataMgr.Instance.GetUserGold();
        /// <summary>
        /// Searches all text on screen, so localized messages can be checked without knowing which
        /// object shows them.
        /// </summary>
        static bool Shows(string text) => Engine.ScreenText().Contains(text);

        /// <summary>The chosen level's game stage has replaced the main stage, and no loading screen is left over it.</summary>
        static void AssertInGame(int level)
        {
            // A game stage with the chosen level index and no loading screen left over means the
            // level really began.
            Assert.IsType<BaaBaaPlane.Stage.GameStage>(CalvaLor.SystemManager.getInstance().GetStage());
            Assert.Equal(level, BaaBaaPlane.Env.User.curChooseLevelIndex);
            Assert.Null(Find("game_loading(Clone)"));
        }

        static void OpenLevelCost(int level)
        {
            // With the unlock index at the level itself, the level is open, so tapping it brings
            // up its cost panel instead of a locked tip.
            PlayerPrefs.SetInt(UserDefaults.Cur_Unlock_Level_Index, level);
            Tap("start_btn");
            Tap("level_" + level);
        }

        [Fact]
        public void FighterPanelSwipesUnlocksByGoldAndPurchaseUpgradesAndFights()
        {
            MainScreen(3000);
            Tap("fighter_btn", 2f);
            Assert.NotNull(Find("name_1"));
            Assert.NotNull(Find("fight_btn"));

            var view = Find("page_view");
            var from = Engine.ScreenPointOf(view);
            // A 150-pixel left swipe on the page view moves to fighter 2, which is locked: it has
            // a gold unlock button and no fight button, and its preview shows shooters.
            Engine.Drag(from, from + new Vector2(-150, 0));
            Engine.Run(2f);
            Assert.NotNull(Find("name_2"));
            Assert.NotNull(Find("gold_unlock_btn"));
            Assert.Null(Find("fight_btn"));
            Assert.True(Find("page_2").transform.Find("player/shooter_root").childCount > 0);

            Tap("gold_unlock_btn", 2f);
            // Unlocking by gold costs 2000 (3000 to 1000) and gives class 1. The next upgrade
            // costs 200, leaving 800 and class 2, then shows 600 for the one after.
            Assert.Equal(1000, Gold);
            Assert.Equal(1, UserDataMgr.Instance.GetPlayerClass(2));
            Assert.Equal("200", TextOf("level_up_golds"));
            Tap("level_up_btn", 2f);
            Assert.Equal(800, Gold);
            Assert.Equal(2, UserDataMgr.Instance.GetPlayerClass(2));
            Assert.Equal("600", TextOf("level_up_golds"));

            Tap("page_3", 2f);
            // TestPays lets the store purchase succeed, so fighter 3 is unlocked by purchase
            // instead of gold.
            UnityPurchasing.TestPays = true;
            Tap("iap_unlock_btn", 2f);
            Assert.Equal(1, UserDataMgr.Instance.GetPlayerClass(3));
            Tap("fight_btn", 2f);
            // Fight makes fighter 3 the current one and opens the level choice.
            Assert.Equal(3, UserDataMgr.Instance.GetCurPlayerIndex());
            Assert.NotNull(Find("level_1"));
        }

        [Fact]
        public void ASwipeToALockedFighterDuringTheUpgradeAnimationGoesThrough()
        {
            MainScreen(3000);
            int errors = 0;
            // Logged exceptions are counted during the swipe. The handler is removed in finally so
            // it does not carry over to other tests.
            Application.LogCallback count = (text, trace, type) => { if (type == LogType.Exception) errors++; };
            Application.logMessageReceived += count;
            try
            {
                Tap("fighter_btn", 2f);
                // The swipe comes 0.1 s after the upgrade, while its animation still runs; the
                // upgrade still lands and nothing throws.
                Tap("level_up_btn", 0.1f);
                var from = Engine.ScreenPointOf(Find("page_view"));
                Engine.Drag(from, from + new Vector2(-150, 0));
                Engine.Run(2f);
                Assert.NotNull(Find("gold_unlock_btn"));
                Assert.Equal(2, UserDataMgr.Instance.GetPlayerClass(1));
                Assert.Equal(0, errors);
            }
            finally { Application.logMessageReceived -= count; }
        }

        [Fact]
        public void UpgradeToClassFiveCostsTheTableAndShowsTheMaxTip()
        {
            MainScreen(2000);
            UserDataMgr.Instance.UpdatePlayerClass(1, 4);
            Tap("fighter_btn", 2f);
            // Going from class 4 to 5 costs all 2000 gold, after which the max tip replaces the
            // upgrade button.
            Assert.Equal("2000", TextOf("level_up_golds"));
            Tap("level_up_btn", 2f);
            Assert.Equal(0, Gold);
            Assert.Equal(5, UserDataMgr.Instance.GetPlayerClass(1));
            Assert.NotNull(Find("max_level_tips"));
            Assert.Null(Find("level_up_btn"));
        }

        [Fact]
        public void NotEnoughGoldOffersTheShop()
        {
            MainScreen(100);
            Tap("fighter_btn", 2f);
            Tap("level_up_btn");
            // With too little gold the upgrade takes nothing and asks instead; confirming opens
            // the shop's gold packs.
            Assert.Equal(100, Gold);
            Assert.True(Shows(ScriptLocalization.Confirm_Not_Enough_Gold));
            Tap("confirm");
            Assert.NotNull(Find("gold_btn_1"));
        }

        [Fact]
        public void LevelSelectionLocksLevelsShowsComingSoonAndStartsFreeLevels()
        {
            MainScreen(500);
            Tap("start_btn");
            Tap("level_2");
            // Level 2 is still locked, so only the tip shows and no gold price.
            Assert.True(Shows(ScriptLocalization.Tips_Unlock_Previous_Level));
            Assert.Null(Find("gold_count"));
            Tap("back_btn");

            PlayerPrefs.SetInt(UserDefaults.Cur_Unlock_Level_Index, 9);
            Tap("start_btn");
            Tap("level_9");
            // Level 9, even when unlocked, shows only the coming-soon tip.
            Assert.True(Shows(ScriptLocalization.Tips_Come_Soon));
            Tap("back_btn");

            PlayerPrefs.SetInt(UserDefaults.Cur_Unlock_Level_Index, 1);
            Tap("start_btn");
            Tap("level_1");
            // Level 1 costs nothing and starts straight away.
            AssertInGame(1);
        }

        [Fact]
        public void LevelCostIsPaidInGoldAndComesFromTheServerConfig()
        {
            MainScreen(1000, "levelCost|50|200");
            OpenLevelCost(3);
            // With this config level 3 shows a price of 450, and paying it leaves 1000 - 450 = 550
            // and starts the level.
            Assert.Equal("450", TextOf("gold_count"));
            Tap("gold_btn");
            Assert.Equal(550, Gold);
            AssertInGame(3);
        }

        [Fact]
        public void ShopPacksGoThroughTheStoreAndOnlyAPaidPurchaseCreditsOnce()
        {
            MainScreen(500);
            Tap("more_coin_btn");
            Tap("gold_btn_1");
            // Without a paid purchase the pack adds nothing and shows no success message.
            Assert.Equal(500, Gold);
            Assert.False(Shows(ScriptLocalization.purchase_success));

            UnityPurchasing.TestPays = true;
            Tap("gold_btn_5", 0.5f);
            // A paid pack 5 adds 5000 once: the total is still 5500 a second later, and the main
            // screen shows it after the shop closes.
            Assert.Equal(5500, Gold);
            Assert.True(Shows(ScriptLocalization.purchase_success));
            Engine.Run(1f);
            Assert.Equal(5500, Gold);
            Tap("back_btn");
            Assert.Null(Find("gold_btn_1"));
            Assert.Contains("coin_count: 5500", Engine.ScreenText());
        }

        [Fact]
        public void FreeCoinsAdFromTheConfiguredNetworkAddsAHundredWithThePopup()
        {
            MainScreen(500, "adBase||||1");
            Tap("more_coin_btn");
            Tap("free_coin_btn", 0.5f);
            // With "adBase||||1" the free coin ad pays 100 at once, shows "+100" and updates the
            // main screen; the popup is gone within 3 s.
            Assert.Equal(600, Gold);
            Assert.Equal("+100", TextOf("gold_count"));
            Assert.Contains("coin_count: 600", Engine.ScreenText());
            Engine.Run(3f);
            Assert.Null(Find("add_gold_anim(Clone)"));
        }

        [Fact]
        public void WithoutALoadedAdTheShopShowsTheLoadingButtonAndItsTip()
        {
            MainScreen(500, "adBase||||2");
            Tap("more_coin_btn");
            // With "adBase||||2" no ad is loaded, so only the loading button appears, and tapping
            // it gives a tip and no gold.
            Assert.Null(Find("free_coin_btn"));
            Tap("free_coin_btn_loading");
            Assert.True(Shows(ScriptLocalization.shop_ad_loading));
            Assert.Equal(500, Gold);
        }

        [Fact]
        public void AdRewardReachesOnlyThePanelThatShowedIt()
        {
            MainScreen(0);
            OpenLevelCost(2);
            Tap("gold_btn");
            Tap("confirm");
            // The free coin ad is opened from the shop that the level cost panel's confirm showed.
            // It pays 100 there, and the level does not start.
            Tap("free_coin_btn", 0.5f);
            Assert.Equal(100, Gold);
            Assert.IsType<BaaBaaPlane.Stage.MainStage>(CalvaLor.SystemManager.getInstance().GetStage());

            Tap("back_btn");
            // The level cost panel's own ad button then starts level 2 without changing the gold,
            // so the earlier reward did not reach this panel.
            Tap("ad_btn");
            Assert.Equal(100, Gold);
            AssertInGame(2);
        }

        [Fact]
        public void InterstitialsFollowTheAdSettingsUnlessAdsWereRemoved()
        {
            int shown = 0;
            Application.LogCallback count = (text, trace, type) => { if (text.StartsWith("AdMob:展示全屏广告")) shown++; };
            // First after 10 s, then gaps of 5 s growing by 10 s up to 8 s: due at about 13 (skipped), 18, 23, 31.
            MainScreen(500, "adBase||1|0|0,adTime|10|5|10|8");
            // The counter is attached after the boot, so only messages logged from here on are
            // counted.
            Application.logMessageReceived += count;
            try
            {
                // With ads removed, none show in the first 6 s; once the flag is cleared, three
                // show over the next 20 s.
                PlayerPrefs.SetInt(UserDefaults.Is_No_Ads, 1);
                Engine.Run(6f);
                Assert.Equal(0, shown);
                PlayerPrefs.SetInt(UserDefaults.Is_No_Ads, 0);
                Engine.Run(20f);
                Assert.Equal(3, shown);
            }
            finally { Application.logMessageReceived -= count; }
        }
    }
}
