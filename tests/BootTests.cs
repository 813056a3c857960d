// [boot] Boot to the main screen, and the rules the boot rests on.
using BaaBaaPlane;
using BaaBaaPlane.Env;
using BaaBaaPlane.ResConfig;
using BaaBaaPlane.Stage;
using CalvaLor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void BootShowsLogoThenMainScreenWithButtonsAndGold_AndCountsLaunches()
        {
            TestBoot.FreshData();
            // The review flag is set before booting because the main panel reads it when it
            // builds, as the review-mode test below shows.
            ServerConfig.isInReview = false;
            TestBoot.Boot();
            // One second in, the logo stage is current; five seconds later the main stage has
            // replaced it.
            Engine.Run(1f);
            Assert.IsType<LogoStage>(SystemManager.getInstance().GetStage());
            Engine.Run(5f);
            Assert.IsType<MainStage>(SystemManager.getInstance().GetStage());
            var screen = Engine.ScreenText();
            // Screen text holds each shown object's name, and for text a "name: content" entry, so
            // the fresh save's 500 gold appears as "coin_count: 500".
            foreach (var name in new[] { "fighter_btn", "leader_board_btn", "setting_btn", "start_btn", "coin_count: 500" })
                Assert.Contains(name, screen);
            Assert.Equal(1, PlayerPrefs.GetInt(UserDefaults.Cur_Launch_Count));

            // Statics are reset but FreshData is not called again, so the second boot reads the
            // saved launch count of 1 and raises it to 2.
            TestBoot.ResetStatics();
            TestBoot.Boot();
            Engine.Run(1f);
            Assert.Equal(2, UserDataMgr.Instance.GetCurLaunchCount());
        }

        [Fact]
        public void ReviewModeHidesTheLogoAndCentresTheStartButton()
        {
            TestBoot.FreshData();
            ServerConfig.isInReview = true;
            TestBoot.Boot();
            Engine.Run(4.5f);
            // In review mode the logo animation object is inactive 4.5 s in, and the start button
            // sits at y = 0.
            Assert.False(UnityEngine.Object.FindObjectOfType<MainPanel>().logoAnim.gameObject.activeSelf);
            Assert.Equal(0f, TestBoot.Find("start_btn").transform.localPosition.y);
            Assert.True(TestBoot.Find("normal_ui"));
        }

        [Fact]
        public void FirstEntryWaitsForTheLogo_LaterEntriesDoNot()
        {
            TestBoot.FreshData();
            ServerConfig.isInReview = false;
            TestBoot.Boot();
            Engine.Run(4.5f);
            Assert.IsType<MainStage>(SystemManager.getInstance().GetStage());
            // At 4.5 s the main stage is current but its normal_ui is held back until the logo
            // finishes; by 7 s it is there.
            Assert.Null(TestBoot.Find("normal_ui"));
            Engine.Run(2.5f);
            Assert.NotNull(TestBoot.Find("normal_ui"));

            // Entering the main stage a second time shows normal_ui within half a second, with no
            // logo wait.
            SystemManager.showStage<MainStage>(StageRepository.MainStage.SceneName);
            Engine.Run(0.5f);
            Assert.NotNull(TestBoot.Find("normal_ui"));
        }

        [Fact]
        public void AssetLookupIsExactThenCaseInsensitive_AndTheBundleClosesWithTheLastHolder()
        {
            TestBoot.FreshBoot();
            Engine.Run(0.5f);
            var assets = Services.GetService<IAssetService>();
            GameObject exact = null, folded = null;
            var a = assets.LoadAsset<GameObject>("prefab/ui/widget_tab", "widget_tab", (go, n) => exact = go);
            // The same bundle is asked for twice: once by the exact asset name and once in upper
            // case, which matches only through the case-insensitive fallback, and both callbacks
            // receive one object.
            var b = assets.LoadAsset<GameObject>("prefab/ui/widget_tab", "WIDGET_TAB", (go, n) => folded = go);
            Engine.Run(0.2f);
            Assert.Equal("widget_tab", exact.name);
            Assert.Same(exact, folded);

            // Each handle is retained once; releasing the first leaves the bundle loaded because
            // the second still holds it, and releasing that last holder unloads it.
            ExtendRefCounter.Retain(a);
            ExtendRefCounter.Retain(b);
            ExtendRefCounter.Release(a);
            Assert.Contains(AssetBundle.GetAllLoadedAssetBundles(), x => x.name == "widget_tab");
            ExtendRefCounter.Release(b);
            Assert.DoesNotContain(AssetBundle.GetAllLoadedAssetBundles(), x => x.name == "widget_tab");
        }

        [Fact]
        public void AssetContainerAndExternalPrefabLoadANamedAssetOnce()
        {
            TestBoot.FreshBoot();
            Engine.Run(0.5f);
            var holder = new GameObject("holder");
            var container = holder.AddComponent<AssetContainer>();
            var entry = new AssetItem { assetPathName = "prefab/ui/widget_tab|widget_tab" };
            // The private asset list is filled by reflection with the same "bundle|asset" entry
            // twice, so loading by name has a duplicate to cope with.
            typeof(AssetContainer).GetField("assetBundleList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(container, new System.Collections.Generic.List<AssetItem> { entry, entry });
            GameObject loaded = null;
            Assert.NotNull(container.LoadAssetByAssetName("widget_tab", (go, n) => loaded = go as GameObject, typeof(GameObject)));

            // Read twice before the load arrives: one instance.
            var external = holder.AddComponent<ExternalPrefab>();
            external.AssetPathName = "prefab/ui/widget_tab|widget_tab";
            // Reading instance twice before the load arrives gives null both times, and after it
            // arrives the holder has exactly one child, so only one instance was made.
            Assert.Null(external.instance);
            Assert.Null(external.instance);
            Engine.Run(0.2f);
            Assert.Equal("widget_tab", loaded.name);
            Assert.Equal(1, holder.transform.childCount);
        }

        [Fact]
        public void ServerConfigTextFromGameConfigUrlIsParsed()
        {
            // The served config is comma-separated entries of '|' fields: "levelCost|7|9" sets the
            // base cost to 7, and "rateReward|true|30" turns the rate hint on with a 30-gold
            // reward.
            TestBoot.FreshData("levelCost|7|9,rateReward|true|30\n");
            TestBoot.Boot();
            Engine.Run(0.5f);
            Assert.Equal(7, ServerConfig.levelCostBase);
            Assert.True(ServerConfig.rateHint);
            Assert.Equal(30, ServerConfig.rateRewardGoldCount);
        }
    }
}
