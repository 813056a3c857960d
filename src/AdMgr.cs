using System;
using UnityEngine;

/// <summary>
/// 广告管理
/// Starts the ad networks and hands their rewarded and interstitial ads to the game. A network is
/// named by one character of the priority strings, as AdMobMgr and AppLovinMgr read them: "0" is
/// AdMob, "1" is AppLovin; the order of the characters is the order the networks are tried in.
/// </summary>
public class AdMgr : MonoBehaviour
{
    private static AdMgr _Instance = null;

    private AdMobMgr adMobMgr;
    private AppLovinMgr appLovinMgr;

    /// <summary>
    /// Counts the rewarded ads shown; panels keep the value of their own show and compare it when
    /// a reward arrives, so a reward reaches only the panel that showed the ad.
    /// </summary>
    private int curShowRewardAdIndex = 0;

    /// <summary>
    /// Game time at which the next interstitial is due, and the gap after it; the gap grows by
    /// adIntervalIncrease after each interstitial shown, up to adIntervalMax. No interstitial
    /// starts while another ad is on screen.
    /// </summary>
    private float nextInterstitialTime;
    private float curInterstitialInterval;
    private bool isAdShowing;

    public event Action RewardAdLoadedEvent;
    public event Action RewardAdFinishEvent;

    public static AdMgr Instance
    {
        get
        {
            return _Instance;
        }
    }

    private void Awake()
    {
        _Instance = this;
    }

    /// <summary>
    /// Creates both networks under this object, so they live as long as it does. AppLovin calls
    /// back the object by its name, so that name has to stay unique.
    /// </summary>
    public void InitAllAd()
    {
        var adMobGo = new GameObject("AdMobMgr");
        adMobGo.transform.SetParent(transform, false);
        adMobMgr = adMobGo.AddComponent<AdMobMgr>();
        adMobMgr.Init();

        var appLovinGo = new GameObject("AppLovinMgr");
        appLovinGo.transform.SetParent(transform, false);
        appLovinMgr = appLovinGo.AddComponent<AppLovinMgr>();
        appLovinMgr.Init();

        curInterstitialInterval = BaaBaaPlane.Env.ServerConfig.adInterval;
        nextInterstitialTime = Time.time + BaaBaaPlane.Env.ServerConfig.adFirstDelay;
    }

    private void Update()
    {
        if (adMobMgr == null || isAdShowing || Time.time < nextInterstitialTime)
        {
            return;
        }

        // A slot that finds no interstitial ready is skipped; the networks reload meanwhile.
        bool isShown = ShowInterstitial();
        nextInterstitialTime = Time.time + curInterstitialInterval;
        if (isShown)
        {
            curInterstitialInterval = Mathf.Min(curInterstitialInterval + BaaBaaPlane.Env.ServerConfig.adIntervalIncrease,
                                                BaaBaaPlane.Env.ServerConfig.adIntervalMax);
        }
    }

    /// <summary>
    /// Interstitials are off once the player has bought the removal of ads; otherwise each network
    /// shows them only if its bit of allAdType (counted from the right) is 1.
    /// </summary>
    private bool ShowInterstitial()
    {
        if (PlayerPrefs.GetInt(UserDefaults.Is_No_Ads) == 1)
        {
            return false;
        }

        string allAdType = BaaBaaPlane.Env.ServerConfig.allAdType;
        foreach (char network in BaaBaaPlane.Env.ServerConfig.interstitialPriority)
        {
            int bit = network - '0';
            if (bit < 0 || bit >= allAdType.Length || allAdType[allAdType.Length - 1 - bit] != '1')
            {
                continue;
            }
            if (network == '0' && adMobMgr.ShowInterstitial())
            {
                return true;
            }
            if (network == '1' && appLovinMgr.ShowInterstitial())
            {
                return true;
            }
        }
        return false;
    }

    public bool IshaveRewardAdLoaded()
    {
        foreach (char network in BaaBaaPlane.Env.ServerConfig.rewardAdPriority)
        {
            if (network == '0' && adMobMgr.IsRewardAdLoaded())
            {
                return true;
            }
            if (network == '1' && appLovinMgr.IsRewardAdLoaded())
            {
                return true;
            }
        }
        return false;
    }

    public void RequestRewardAd()
    {
        string priority = BaaBaaPlane.Env.ServerConfig.rewardAdPriority;
        if (priority.Contains("0"))
        {
            adMobMgr.RequestRewardAd();
        }
        if (priority.Contains("1"))
        {
            appLovinMgr.RequestRewardAd();
        }
    }

    /// <summary>
    /// Tries the networks in priority order; a network with nothing loaded starts a new request.
    /// The show index moves on only when an ad is shown.
    /// </summary>
    public bool ShowRewardAd()
    {
        foreach (char network in BaaBaaPlane.Env.ServerConfig.rewardAdPriority)
        {
            if ((network == '0' && adMobMgr.ShowRewardAd()) || (network == '1' && appLovinMgr.ShowRewardAd()))
            {
                curShowRewardAdIndex++;
                return true;
            }
        }
        return false;
    }

    public int GetCurShowRewardAdIndex()
    {
        return curShowRewardAdIndex;
    }

    public void OnRewardLoaded()
    {
        if (RewardAdLoadedEvent != null)
        {
            RewardAdLoadedEvent();
        }
    }

    public void OnRewardAdOpened()
    {
        isAdShowing = true;
    }

    public void OnRewardClosed()
    {
        isAdShowing = false;
    }

    public void OnRewardFinishAndRewarded()
    {
        if (RewardAdFinishEvent != null)
        {
            RewardAdFinishEvent();
        }
    }

    public void OnInterstitialOpened()
    {
        isAdShowing = true;
    }

    public void OnInterstitialClosed()
    {
        isAdShowing = false;
    }
}
