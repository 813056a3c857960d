/*
 * Popup that charges for entering a level. The player can pay needGoldCount gold or watch a reward
 * ad, and the game stage for levelIndex starts once either succeeds. The caller sets levelIndex
 * and needGoldCount before show. The popup subscribes to AdMgr's loaded and finish events on load
 * and removes them in dispose. An ad finish starts the game only when it matches the ad index this
 * popup recorded.
 */
using BaaBaaPlane;
using Env = BaaBaaPlane.Env;
using Firebase.Analytics;
using I2.Loc;
using CalvaLor;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using BaaBaaPlane.ResConfig;

public class LevelCostPanel : PopLayout
{
    public int levelIndex;
    public int needGoldCount;

    /// <summary>
    /// Stays -1 until ShowRewardAd succeeds from this popup. OnRewardAdFinish compares it with
    /// AdMgr's current index.
    /// </summary>
    int curShowRewardAdIndex = -1;

    public LevelCostPanel(string assetBundle, string resName, string id, bool mode, bool isSystemDlg) : base(assetBundle, resName, id, mode, isSystemDlg)
    {

    }
    #region ui object
    //组件 ad_btn中拖拽脚本生成
    [UIObject("ad_btn")]
    Button adBtn { get; set; }
    //组件 ad_loading_btn中拖拽脚本生成
    [UIObject("ad_loading_btn")]
    Button adLoadingBtn { get; set; }
    //组件 gold_btn中拖拽脚本生成
    [UIObject("gold_btn")]
    Button goldBtn { get; set; }

    [UIObject("gold_count")]
    Text goldCount { get; set; }
    #endregion
    public override void NotifyLoaded()
    {
        base.NotifyLoaded();

        AdMgr.Instance.RewardAdLoadedEvent += OnRewardAdLoaded;
        AdMgr.Instance.RewardAdFinishEvent += OnRewardAdFinish;

        adBtn.onClick.AddListener(onAdBtn);
        adLoadingBtn.onClick.AddListener(onAdLoadingBtn);
        goldBtn.onClick.AddListener(onGoldBtn);

        // Shows the ad button if an ad is ready. Otherwise it shows the loading button and
        // requests an ad, and OnRewardAdLoaded swaps the buttons when the ad arrives.
        if(AdMgr.Instance.IshaveRewardAdLoaded())
        {
            adBtn.gameObject.SetActive(true);
            adLoadingBtn.gameObject.SetActive(false);
        }
        else
        {
            adBtn.gameObject.SetActive(false);
            adLoadingBtn.gameObject.SetActive(true);
            AdMgr.Instance.RequestRewardAd();
        }

        goldCount.text = needGoldCount + string.Empty;
    }
    public override void dispose()
    {
        base.dispose();
        AdMgr.Instance.RewardAdLoadedEvent -= OnRewardAdLoaded;
        AdMgr.Instance.RewardAdFinishEvent -= OnRewardAdFinish;
    }
    void onAdBtn()
    {
        // The index is stored only when ShowRewardAd reports true. The buttons are then refreshed,
        // because showing an ad may leave none loaded.
        if(AdMgr.Instance.ShowRewardAd())
        {
            curShowRewardAdIndex = AdMgr.Instance.GetCurShowRewardAdIndex();
        }

        if (AdMgr.Instance.IshaveRewardAdLoaded())
        {
            adBtn.gameObject.SetActive(true);
            adLoadingBtn.gameObject.SetActive(false);
        }
        else
        {
            adBtn.gameObject.SetActive(false);
            adLoadingBtn.gameObject.SetActive(true);
        }

        FirebaseAnalytics.LogEvent("click_ad_level_cost_btn");
    }
    void onAdLoadingBtn()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIOverlay.Instance.ShowCommonTips(ScriptLocalization.Tips_No_Network, true);
        }
        else
        {
            UIOverlay.Instance.ShowCommonTips(ScriptLocalization.level_cost_ad_loading, true);
        }
    }
    void onGoldBtn()
    {
        // Gold is deducted before the game loads. With too little gold, the dialog's confirm opens
        // the shop. The event is logged either way.
        if(UserDataMgr.Instance.CheckUserGoldIsEnough(needGoldCount))
        {
            UserDataMgr.Instance.UpdateUserGold(-needGoldCount);
            GoToGame();
        }
        else
        {
            DefaultDialogUtils.ShowTxtDialog(ScriptLocalization.Confirm_Not_Enough_Gold, true, GoToShop, null, true, true, false);
        }

        FirebaseAnalytics.LogEvent("click_gold_level_cost_btn");
    }
    void GoToShop()
    {
        var shopPanel = new BaaBaaPlane.Stage.ShopPanel("prefab/main", "shop_panel", string.Empty, true, false);
        shopPanel.isBlurBackGround = true;
        shopPanel.show();
    }


    void OnRewardAdLoaded()
    {
        adBtn.gameObject.SetActive(true);
        adLoadingBtn.gameObject.SetActive(false);
    }


    void OnRewardAdFinish()
    {
        if (curShowRewardAdIndex == AdMgr.Instance.GetCurShowRewardAdIndex())
        {
            GoToGame();
        }
    }

    void GoToGame()
    {
        // The chosen level is stored in Env.User before the loading screen shows and GameStage
        // loads with OnNewStageLoaded as its callback.
        Env.User.curChooseLevelIndex = levelIndex;

        GameLoading.Instance.Show();

        SystemManager.showStage<BaaBaaPlane.Stage.GameStage>(StageRepository.GameStage.SceneName, true, GameLoading.Instance.OnNewStageLoaded);
    }
}
