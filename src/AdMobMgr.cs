/*
 * Wraps Google Mobile Ads for interstitial and rewarded-video ads and passes their lifecycle
 * events on to AdMgr. Init must run before anything else: it starts the SDK with an app ID chosen
 * by ServerConfig.adMobIdMode, subscribes to the shared rewarded-video instance, and preloads each
 * ad type only when its priority string contains "0". The show methods return false and start a
 * new request when nothing is loaded, and closing either ad type requests the next one. A reward
 * is paid in two steps: the rewarded callback records AdMgr's current reward-ad index, and
 * completion or close forwards the payout only while that index still matches.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

/// <summary>
/// 谷歌广告
/// </summary>
public class AdMobMgr : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently constructed component and stays null until one exists.
    /// </summary>
    private static AdMobMgr _Instance = null;

    private InterstitialAd _curInterstitial;
    private RewardBasedVideoAd _rewardBasedVideo;

    /// <summary>
    /// -1 means no reward is pending. Example: a grant while AdMgr reports index 3 stores 3,
    /// completion sees 3 == 3, forwards the reward and stores -1, so the close handler's check then
    /// fails unless AdMgr's index has become -1.
    /// </summary>
    private int rewardFinishAdIndex = -1;

    public AdMobMgr()
    {
        _Instance = this;
    }

    public static AdMobMgr Instance
    {
        get
        {
            return _Instance;
        }
    }

    public void Init()
    {
        MobileAds.Initialize(GetAppID());

        _rewardBasedVideo = RewardBasedVideoAd.Instance;
        _rewardBasedVideo.OnAdLoaded += OnRewardLoaded;
        _rewardBasedVideo.OnAdOpening += OnRewardAdOpened;
        _rewardBasedVideo.OnAdCompleted += OnRewardCompleted;
        _rewardBasedVideo.OnAdRewarded += OnRewardFinishAndRewarded;
        _rewardBasedVideo.OnAdClosed += OnRewardClosed;

        // Preloads only the networks whose digit appears in the priority string, so "01" would
        // load here and in the AppLovin manager.
        if (BaaBaaPlane.Env.ServerConfig.interstitialPriority.Contains("0"))
        {
            RequestInterstitial();
        }
        if (BaaBaaPlane.Env.ServerConfig.rewardAdPriority.Contains("0"))
        {
            RequestRewardAd();
        }
    }

    private string GetAppID()
    {
        string strAppId = "unexpected_platform";
        if (BaaBaaPlane.Env.ServerConfig.adMobIdMode == 1)
        {
            strAppId = "ADMOB_APP_ID_MODE_1";
        }
        else
        {
            strAppId = "ADMOB_APP_ID_DEFAULT";
        }
        return strAppId;
    }

    /// <summary>
    /// Returns true only when an ad was actually shown; otherwise it starts a fresh load and
    /// returns false so the caller knows nothing appeared.
    /// </summary>
    public bool ShowInterstitial()
    {
        if (_curInterstitial.IsLoaded())
        {
            Debug.Log("AdMob:展示全屏广告！！！！！！！！！！！！！！！！！");
            _curInterstitial.Show();
            return true;
        }
        else
        {
            Debug.Log("AdMob:未加载完或遇到错误，则立即重新请求广告！！！！！！！！！！！！！！！！！");
            RequestInterstitial();
            return false;
        }
    }

    private void RequestInterstitial()
    {
        // The previous ad object is destroyed before it is replaced, so only one interstitial is
        // alive at a time.
        if (_curInterstitial != null)
        {
            _curInterstitial.Destroy();
        }

        _curInterstitial = new InterstitialAd(GetInterstitialUnitID());

        AdRequest.Builder request_builder = new AdRequest.Builder();
        request_builder.AddTestDevice("TEST_DEVICE_ID_1")
                        .AddTestDevice("TEST_DEVICE_ID_2");

        _curInterstitial.LoadAd(request_builder.Build());

        // The handlers go on the newly created object, because each request builds a new
        // InterstitialAd.
        _curInterstitial.OnAdLoaded += OnInterstitialLoaded;
        _curInterstitial.OnAdOpening += OnInterstitialOpened;
        _curInterstitial.OnAdClosed += OnInterstitialClosed;
    }

    private string GetInterstitialUnitID()
    {
        string strIntersitialID = string.Empty;
        if (BaaBaaPlane.Env.ServerConfig.adMobIdMode == 1)
        {
            strIntersitialID = "ADMOB_INTERSTITIAL_UNIT_ID_MODE_1";
        }
        else
        {
            strIntersitialID = "ADMOB_INTERSTITIAL_UNIT_ID_DEFAULT";
        }
        return strIntersitialID;
    }

    private void OnInterstitialLoaded(object sender, EventArgs e)
    {
        Debug.Log("Admob：全屏广告加载成功");
    }

    private void OnInterstitialOpened(object sender, EventArgs e)
    {
        Debug.Log("Admob：全屏广告开始展示");
        AdMgr.Instance.OnInterstitialOpened();
    }

    private void OnInterstitialClosed(object sender, EventArgs e)
    {
        Debug.Log("Admob：全屏广告展示完成，重新加载广告");
        //全屏广告完成，继续请求广告
        RequestInterstitial();
        AdMgr.Instance.OnInterstitialClosed();
    }

    public bool ShowRewardAd()
    {
        if (_rewardBasedVideo.IsLoaded())
        {
            Debug.Log("AdMob:展示激励视频广告！！！！！！！！！！！！！！！！！");
            _rewardBasedVideo.Show();
            return true;
        }
        else
        {
            Debug.Log("AdMob:未加载完或遇到错误，则立即重新请求广告！！！！！！！！！！！！！！！！！");
            RequestRewardAd();
            return false;
        }
    }

    public bool IsRewardAdLoaded()
    {
        return _rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// Loads into the shared rewarded-video instance, so its handlers from Init stay attached
    /// across reloads.
    /// </summary>
    public void RequestRewardAd()
    {
        AdRequest.Builder request_builder = new AdRequest.Builder();
        request_builder.AddTestDevice("TEST_DEVICE_ID_1");
        _rewardBasedVideo.LoadAd(request_builder.Build(), GetRewardUnitID());
    }

    private string GetRewardUnitID()
    {
        string strAdsID = string.Empty;
        if (BaaBaaPlane.Env.ServerConfig.adMobIdMode == 1)
        {
            strAdsID = "ADMOB_REWARD_UNIT_ID_MODE_1";
        }
        else
        {
            strAdsID = "ADMOB_REWARD_UNIT_ID_DEFAULT";
        }
        return strAdsID;
    }

    private void OnRewardLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("Admob：激励视频广告加载完成");
        AdMgr.Instance.OnRewardLoaded();
    }

    private void OnRewardAdOpened(object sender, System.EventArgs args)
    {
        Debug.Log("Admob：激励视频广告开始播放");
        AdMgr.Instance.OnRewardAdOpened();
    }

    private void OnRewardCompleted(object sender, System.EventArgs args)
    {
        Debug.Log("Admob：激励视频广告完成");
        if (rewardFinishAdIndex == AdMgr.Instance.GetCurShowRewardAdIndex())
        {
            AdMgr.Instance.OnRewardFinishAndRewarded();
            rewardFinishAdIndex = -1;
        }
    }

    private void OnRewardFinishAndRewarded(object sender, Reward args)
    {
        Debug.Log("Admob：激励视频广告完成，可根据情况奖励");
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("User rewarded with: " + amount.ToString() + " " + type);
        // Type and amount are only logged; what gets passed on is AdMgr's current reward index,
        // which marks the grant as pending.
        rewardFinishAdIndex = AdMgr.Instance.GetCurShowRewardAdIndex();
    }

    private void OnRewardClosed(object sender, System.EventArgs args)
    {
        Debug.Log("Admob：激励视频广告关闭，重新请求广告");
        // AdMgr hears about the close first, and only then about any pending reward.
        RequestRewardAd();
        //激励视频广告完成
        AdMgr.Instance.OnRewardClosed();
        if (rewardFinishAdIndex == AdMgr.Instance.GetCurShowRewardAdIndex())
        {
            AdMgr.Instance.OnRewardFinishAndRewarded();
            rewardFinishAdIndex = -1;
        }
    }
}
