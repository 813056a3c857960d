// Stand-in for the AppLovin Unity plug-in (class AppLovin): interstitials and rewarded videos whose events reach the listener object by name.
using UnityEngine;

/// <summary>
/// Ads load one frame after they are requested; shown, an ad is displayed and on the next frame hidden
/// (a rewarded one is approved first). Each event is sent as a string to the listener GameObject,
/// found by name, as the message "onAppLovinEventReceived".
/// </summary>
public class AppLovin
{
    const string ListenerMethod = "onAppLovinEventReceived";
    static string _sdkKey, _listener;
    static bool _interLoading, _interLoaded, _interShowing;
    static bool _rewardLoading, _rewardLoaded, _rewardShowing;

    static AppLovin() { Engine.BeforeReset += ResetState; }

    static void ResetState()
    {
        _sdkKey = _listener = null;
        _interLoading = _interLoaded = _interShowing = false;
        _rewardLoading = _rewardLoaded = _rewardShowing = false;
    }

    public static void SetSdkKey(string sdkKey) { _sdkKey = sdkKey; }

    public static void InitializeSdk()
    {
        Debug.Log("AppLovin: SDK initialized" + (string.IsNullOrEmpty(_sdkKey) ? " without an SDK key" : ""));
    }

    /// <summary>Names the GameObject that gets the plug-in's events.</summary>
    public static void SetUnityAdListener(string gameObjectName) { _listener = gameObjectName; }

    public static void PreloadInterstitial()
    {
        if (_interLoading || _interShowing) return;
        _interLoading = true;
        Engine.NextFrame(() => { _interLoading = false; _interLoaded = true; Send("LOADEDINTER"); });
    }

    public static bool HasPreloadedInterstitial() => _interLoaded;

    public static void ShowInterstitial()
    {
        if (!_interLoaded || _interShowing) { Debug.Log("AppLovin: no interstitial ready"); return; }
        _interLoaded = false;
        _interShowing = true;
        Engine.NextFrame(() =>
        {
            Send("DISPLAYEDINTER");
            Engine.NextFrame(() => { _interShowing = false; Send("HIDDENINTER"); });
        });
    }

    public static void LoadRewardedInterstitial()
    {
        if (_rewardLoading || _rewardShowing) return;
        _rewardLoading = true;
        Engine.NextFrame(() => { _rewardLoading = false; _rewardLoaded = true; Send("LOADEDREWARDED"); });
    }

    public static bool IsIncentInterstitialReady() => _rewardLoaded;

    public static void ShowRewardedInterstitial()
    {
        if (!_rewardLoaded || _rewardShowing) { Debug.Log("AppLovin: no rewarded video ready"); return; }
        _rewardLoaded = false;
        _rewardShowing = true;
        Engine.NextFrame(() =>
        {
            Send("DISPLAYEDREWARDED");
            Engine.NextFrame(() =>
            {
                _rewardShowing = false;
                Send("REWARDAPPROVEDINFO");
                Send("HIDDENREWARDED");
            });
        });
    }

    static void Send(string ev)
    {
        var target = string.IsNullOrEmpty(_listener) ? null : GameObject.Find(_listener);
        if (target == null) { Debug.Log("AppLovin: no listener for " + ev); return; }
        target.SendMessage(ListenerMethod, ev, SendMessageOptions.DontRequireReceiver);
    }
}
