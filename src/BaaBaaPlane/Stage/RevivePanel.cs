/*
 * Offers a revive after the player dies, either for gold or, on the first revive only, through the
 * reward-ad button. InitUI prices the gold option from Env.ServerConfig.reviveCostList using the
 * player's reviveCountUsed. It shows the ad button or the ad-loading button depending on whether a
 * reward ad is loaded, and subscribes to RewardAdLoadedEvent to swap them when one arrives. Every
 * successful revive goes through OnReviveSuccess, and dispose removes the ad subscription.
 */
using BaaBaaPlane;
using Firebase.Analytics;
using I2.Loc;
using CalvaLor;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.UI;

namespace BaaBaaPlane.Stage
{
    public class RevivePanel : PopLayout
    {
        /// <summary>
        /// Must be assigned before the popup loads, because InitUI and the handlers read
        /// reviveCountUsed from it.
        /// </summary>
        public Player player;
        /// <summary>
        /// Fallback price, kept when reviveCountUsed is past the end of reviveCostList.
        /// </summary>
        int needGoldCount = 5000;

        public RevivePanel(string assetBundle, string resName, string id, bool mode, bool isSystemDlg) : base(assetBundle, resName, id, mode, isSystemDlg)
        {

        }
        #region ui object
        [UIObject("gold_revive_btn")]
        Button goldReviveBtn { get; set; }

        [UIObject("gold_revive_txt")]
        Text goldReviveTxt { get; set; }

        [UIObject("ad_revive")]
        Button adReviveBtn { get; set; }

        [UIObject("ad_revive_loading")]
        Button adReviveLoadingBtn { get; set; }

        [UIObject("give_up_btn")]
        Button giveUpBtn { get; set; }
        #endregion
        public override void NotifyLoaded()
        {
            base.NotifyLoaded();

            InitUI();
        }

        void InitUI()
        {
            goldReviveBtn.onClick.AddListener(OnCoinReviveBtn);
            adReviveBtn.onClick.AddListener(OnAdReviveBtn);
            adReviveLoadingBtn.onClick.AddListener(OnAdReviveLoadingBtn);
            giveUpBtn.onClick.AddListener(OnGiveUpBtn);

            AdMgr.Instance.RewardAdLoadedEvent += OnRewardAdLoaded;

            // With a list of 1000 and 2000, the first revive costs 1000 and the second 2000; the
            // third and later keep the 5000 default.
            if (player.reviveCountUsed < Env.ServerConfig.reviveCostList.Count)
            {
                needGoldCount = Env.ServerConfig.reviveCostList[player.reviveCountUsed];
            }
            goldReviveTxt.text = needGoldCount + string.Empty;

            // After any revive, both ad buttons are hidden and the gold button moves to y 57. On
            // the first revive a reward ad is requested if none is loaded, so the loading button
            // can later turn into the ad button.
            if (player.reviveCountUsed > 0)
            {
                UpdateAdReviveBtn(false);
                goldReviveBtn.transform.localPosition = new Vector3(0f, 57f);
            }
            else
            {
                UpdateAdReviveBtn(true);
                if (!AdMgr.Instance.IshaveRewardAdLoaded())
                {
                    AdMgr.Instance.RequestRewardAd();
                }
            }
        }

        public override void dispose()
        {
            AdMgr.Instance.RewardAdLoadedEvent -= OnRewardAdLoaded;
            base.dispose();
        }

        void UpdateAdReviveBtn(bool isShow)
        {
            if (!isShow)
            {
                adReviveBtn.gameObject.SetActive(false);
                adReviveLoadingBtn.gameObject.SetActive(false);
                return;
            }

            if (AdMgr.Instance.IshaveRewardAdLoaded())
            {
                adReviveBtn.gameObject.SetActive(true);
                adReviveLoadingBtn.gameObject.SetActive(false);
            }
            else
            {
                adReviveBtn.gameObject.SetActive(false);
                adReviveLoadingBtn.gameObject.SetActive(true);
            }
        }

        void OnRewardAdLoaded()
        {
            // The ad option stays hidden once a revive has been used, even if an ad loads later.
            if(player.reviveCountUsed <= 0)
            {
                UpdateAdReviveBtn(true);
            }
        }


        void OnCoinReviveBtn()
        {
            // With too little gold, confirming the dialog opens the shop instead of reviving. The
            // Firebase event below is logged either way.
            if(UserDataMgr.Instance.CheckUserGoldIsEnough(needGoldCount))
            {
                UserDataMgr.Instance.UpdateUserGold(-needGoldCount);

                OnReviveSuccess();
            }
            else
            {
                DefaultDialogUtils.ShowTxtDialog(ScriptLocalization.Confirm_Not_Enough_Gold, true, GoToShop, null, true, true, false);
            }

            FirebaseAnalytics.LogEvent("click_gold_revive_btn");
        }


        void GoToShop()
        {
            var shopPanel = new ShopPanel("prefab/main", "shop_panel", string.Empty, true, false);
            shopPanel.isBlurBackGround = true;
            shopPanel.show();
        }

        void OnAdReviveBtn()
        {
            // No ad is shown from here: the flag is set on UserDataMgr, the revive happens at
            // once, and the Tips_Balance_Show_Ads tip is displayed.
            UserDataMgr.Instance.isPlayRewardOnGameEnd = true;

            OnReviveSuccess();

            var tipsTxt = ScriptLocalization.Tips_Balance_Show_Ads;
            UIOverlay.Instance.ShowCommonTips(tipsTxt, true);

            FirebaseAnalytics.LogEvent("click_ad_revive_btn");
        }

        void OnAdReviveLoadingBtn()
        {
            // This button is pressed while no ad is ready; the tip says whether the device has no
            // network or the ad is still loading.
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                UIOverlay.Instance.ShowCommonTips(ScriptLocalization.Tips_No_Network, true);
            }
            else
            {
                UIOverlay.Instance.ShowCommonTips(ScriptLocalization.revive_page_ad_loading, true);
            }
        }

        void OnGiveUpBtn()
        {
            // Giving up closes the panel, restores normal time and ends the run with 0.
            this.dispose();
            Time.timeScale = 1;
            GameLogic.current.OnGameEnd(0f);
        }

        void OnReviveSuccess()
        {
            // The count is incremented first, so a later RevivePanel prices from the next
            // reviveCostList entry and hides the ad option. dispose also drops the ad
            // subscription.
            player.reviveCountUsed++;
            player.OnRevive();
            this.dispose();
            Time.timeScale = 1;
        }
    }
}
