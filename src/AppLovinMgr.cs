/*
 * Drives the AppLovin SDK for interstitial and rewarded ads and relays its events to AdMgr. Init
 * sets the SDK key, initializes the SDK and registers this GameObject's name as its listener;
 * event strings then reach onAppLovinEventReceived. Each ad type is preloaded only when its
 * priority string contains "1". Rewards follow a two-step pattern: an approval records AdMgr's
 * current reward index, and the hide event forwards the payout only if the index still matches.
 */
using System;
using UnityEngine;

/// <summary>
/// AppLovin广告
/// </summary>
public class AppLovinMgr : MonoBehaviour
{
    private static AppLovinMgr _Instance = null;

    /// <summary>
    /// -1 means no approved reward is waiting to be forwarded.
    /// </summary>
    private int rewardFinishAdIndex = -1;

    public AppLovinMgr()
    {
        _Instance = this;
    }

    public static AppLovinMgr Instance
    {
        get
        {
            return _Instance;
        }
    }

    public void Init()
    {
        AppLovin.SetSdkKey("APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        AppLovin.SetUnityAdListener(gameObject.name);

        if (BaaBaaPlane.Env.ServerConfig.interstitialPriority.Contains("1"))
        {
            AppLovin.PreloadInterstitial();
        }
        if (BaaBaaPlane.Env.ServerConfig.rewardAdPriority.Contains("1"))
        {
            RequestRewardAd();
        }
    }

    public bool ShowInterstitial()
    {
        if (AppLovin.HasPreloadedInterstitial())
        {
            Debug.Log("AppLovin:展示全屏广告！！！！！！！！！！！！！！！！！");
            AppLovin.ShowInterstitial();
            return true;
        }
        else
        {
            Debug.Log("AppLovin:未加载完或遇到错误，则立即重新请求广告！！！！！！！！！！！！！！！！！");
            AppLovin.PreloadInterstitial();
            return false;
        }
    }

    /// <summary>
    /// Matches substrings, and each check is independent, so an event string containing several
    /// markers runs every matching branch.
    /// </summary>
    private void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("LOADEDINTER"))
        {
            Debug.Log("AppLovin：全屏广告加载成功");
            AdMgr.Instance.OnRewardLoaded();
        }

        if (ev.Contains("DISPLAYEDINTER"))
        {
            Debug.Log("AppLovin：全屏广告开始展示");
            AdMgr.Instance.OnInterstitialOpened();
        }

        if (ev.Contains("HIDDENINTER"))
        {
            Debug.Log("AppLovin：全屏广告关闭，重新加载广告");
            AdMgr.Instance.OnInterstitialClosed();
            // The interstitial is reloaded only after AdMgr has been told it closed.
            AppLovin.PreloadInterstitial();
        }

        if (ev.Contains("DISPLAYEDREWARDED"))
        {
            Debug.Log("AppLovin：激励视频广告开始展示");
            AdMgr.Instance.OnRewardAdOpened();
        }

        // Approval only records the index; the payout is forwarded when the ad is hidden.
        if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            Debug.Log("AppLovin：激励视频广告展示完成，根据情况奖励");
            rewardFinishAdIndex = AdMgr.Instance.GetCurShowRewardAdIndex();
        }

        if (ev.Contains("LOADEDREWARDED"))
        {
            Debug.Log("AppLovin：激励视频广告加载成功");
            AdMgr.Instance.OnRewardLoaded();
        }

        if (ev.Contains("HIDDENREWARDED"))
        {
            Debug.Log("AppLovin：激励视频广告关闭，重新加载广告");
            AdMgr.Instance.OnRewardClosed();
            RequestRewardAd();

            // Example: approval at index 2 stores 2, and the hide forwards the reward only if
            // AdMgr still reports 2, then resets to -1.
            if (rewardFinishAdIndex == AdMgr.Instance.GetCurShowRewardAdIndex())
            {
                AdMgr.Instance.OnRewardFinishAndRewarded();
                rewardFinishAdIndex = -1;
            }
        }
    }

    public bool IsRewardAdLoaded()
    {
        return AppLovin.IsIncentInterstitialReady();
    }

    /// <summary>
    /// Returns false and starts a load when no rewarded ad is ready.
    /// </summary>
    public bool ShowRewardAd()
    {
        if (AppLovin.IsIncentInterstitialReady())
        {
            Debug.Log("AppLovin:展示激励视频广告！！！！！！！！！！！！！！！！！");
            AppLovin.ShowRewardedInterstitial();
            return true;
        }
        else
        {
            Debug.Log("AppLovin:未加载完或遇到错误，则立即重新请求广告！！！！！！！！！！！！！！！！！");
            RequestRewardAd();
            return false;
        }
    }

    public void RequestRewardAd()
    {
        AppLovin.LoadRewardedInterstitial();
    }
}
