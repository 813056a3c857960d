/*
 * Runs the shop popup. Once it is loaded, it wires the button listeners, subscribes to the
 * Purchaser and AdMgr singleton events, and shows either the ready or the loading free-coin
 * button, depending on whether a reward ad is loaded. Gold buttons buy fixed product IDs and log
 * an analytics event. A finished reward ad grants 100 gold, shows the add_gold_anim popup and
 * plays a sound. dispose removes the three event subscriptions before the base disposal.
 */
using UnityEngine;
using UnityEngine.UI;
using CalvaLor;
using CalvaLor.Item;
using Firebase.Analytics;

namespace BaaBaaPlane.Stage
{
    public class ShopPanel : CalvaLor.Item.PopLayout
    {
        public ShopPanel(string assetBundle, string resName, string id, bool mode, bool isSystemDlg) : base(assetBundle, resName, id, mode, isSystemDlg)
        {

        }

        [UIObject("back_btn")]
        private Button backBtn { get; set; }

        [UIObject("gold_btn_1")]
        private Button goldBtn1 { get; set; }

        [UIObject("gold_btn_5")]
        private Button goldBtn5 { get; set; }

        [UIObject("gold_btn_20")]
        private Button goldBtn20 { get; set; }

        [UIObject("restore_btn")]
        private Button restoreBtn { get; set; }

        [UIObject("free_coin_btn")]
        private Button freeCoinBtn { get; set; }

        [UIObject("free_coin_btn_loading")]
        private Button freeCoinLoadingBtn { get; set; }

        /// <summary>
        /// Every subscription added here has a matching removal in dispose. Add a new event in both
        /// places, or the singleton keeps calling into a disposed panel.
        /// </summary>
        public override void NotifyLoaded()
        {
            base.NotifyLoaded();
            backBtn.onClick.AddListener(OnBackBtn);
            goldBtn1.onClick.AddListener(OnGoldBtn1);
            goldBtn5.onClick.AddListener(OnGoldBtn5);
            goldBtn20.onClick.AddListener(OnGoldBtn20);
            restoreBtn.onClick.AddListener(OnRestoreBtn);
            freeCoinBtn.onClick.AddListener(OnFreeCoinBtn);
            freeCoinLoadingBtn.onClick.AddListener(OnFreeCoinLoadingBtn);

            Purchaser.Instance.PurchaseSuccessEvent += OnPurchaseSuccess;
            AdMgr.Instance.RewardAdLoadedEvent += OnRewardAdLoaded;
            AdMgr.Instance.RewardAdFinishEvent += OnRewardAdFinish;

            // Only one of the two free-coin buttons is visible at a time. When no ad is ready, one
            // is requested, and OnRewardAdLoaded later swaps the buttons back.
            if (AdMgr.Instance.IshaveRewardAdLoaded())
            {
                freeCoinBtn.gameObject.SetActive(true);
                freeCoinLoadingBtn.gameObject.SetActive(false);
            }
            else
            {
                freeCoinBtn.gameObject.SetActive(false);
                freeCoinLoadingBtn.gameObject.SetActive(true);

                AdMgr.Instance.RequestRewardAd();
            }
            // The restore button is hidden on every load, so its listener only fires if something
            // shows the button again.
            restoreBtn.gameObject.SetActive(false);
        }

        public override void dispose()
        {
            // The handlers are removed before base.dispose, so AdMgr or Purchaser events raised
            // afterwards no longer reach this panel.
            Purchaser.Instance.PurchaseSuccessEvent -= OnPurchaseSuccess;
            AdMgr.Instance.RewardAdLoadedEvent -= OnRewardAdLoaded;
            AdMgr.Instance.RewardAdFinishEvent -= OnRewardAdFinish;

            base.dispose();
        }

        void OnBackBtn()
        {
            dispose();
        }

        void OnGoldBtn1()
        {
            // The analytics event names carry the price shown for each product ID, so the names
            // must change with the prices.
            Purchaser.Instance.Buy(BaaBaaPlane.Purchaser.kProductIDGold1);
            FirebaseAnalytics.LogEvent("click_iap_0.99_btn");
        }

        void OnGoldBtn5()
        {
            Purchaser.Instance.Buy(BaaBaaPlane.Purchaser.kProductIDGold5);
            FirebaseAnalytics.LogEvent("click_iap_4.99_btn");
        }

        void OnGoldBtn20()
        {
            Purchaser.Instance.Buy(BaaBaaPlane.Purchaser.kProductIDGold20);
            FirebaseAnalytics.LogEvent("click_iap_19.99_btn");
        }

        void OnRestoreBtn()
        {
            Purchaser.Instance.RestorePurchases();
            FirebaseAnalytics.LogEvent("click_shop_restore_btn");
        }

        void OnPurchaseSuccess(string productID)
        {
            CalvaLor.UIOverlay.Instance.ShowCommonTips(I2.Loc.ScriptLocalization.purchase_success, true);
            // The product ID is appended to the event name, so each product logs its own distinct
            // event.
            FirebaseAnalytics.LogEvent("purchase_success" + productID);
        }

        void OnFreeCoinBtn()
        {
            // Showing an ad can use up the loaded one. If no other is ready, the panel falls back
            // to the loading button until RewardAdLoadedEvent arrives.
            AdMgr.Instance.ShowRewardAd();

            if (!AdMgr.Instance.IshaveRewardAdLoaded())
            {
                freeCoinBtn.gameObject.SetActive(false);
                freeCoinLoadingBtn.gameObject.SetActive(true);
            }

            FirebaseAnalytics.LogEvent("click_shop_free_gold_btn");
        }

        void OnFreeCoinLoadingBtn()
        {
            // The loading button never requests an ad itself. It only explains the wait: no
            // network, or an ad still loading.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                CalvaLor.UIOverlay.Instance.ShowCommonTips(I2.Loc.ScriptLocalization.Tips_No_Network, true);
            }
            else
            {
                CalvaLor.UIOverlay.Instance.ShowCommonTips(I2.Loc.ScriptLocalization.shop_ad_loading, true);

            }
        }

        void OnRewardAdLoaded()
        {
            freeCoinBtn.gameObject.SetActive(true);
            freeCoinLoadingBtn.gameObject.SetActive(false);
        }

        void OnRewardAdFinish()
        {
            // This is set before show() because AddGoldAnim reads curAddGoldCount in its Start to
            // display "+100".
            UserDataMgr.Instance.curAddGoldCount = 100;
            var tPopLayout = new CalvaLor.Item.PopLayout("prefab/game", "add_gold_anim", string.Empty, true, true);
            tPopLayout.isAlphaMask = false;
            tPopLayout.isBlurBackGround = false;
            tPopLayout.show();


            // The same fixed 100 is passed to UpdateUserGold, so the number displayed and the
            // amount granted must be changed together.
            UserDataMgr.Instance.UpdateUserGold(100);

            TKAudioPlayManager.instance.Play("audio|boss_3_star_gold", WelviVio.TKAudioPlayManagerType.ONCE, false, null);
        }

    }


}
