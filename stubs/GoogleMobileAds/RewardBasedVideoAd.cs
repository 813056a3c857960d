// Stand-in for GoogleMobileAds.Api.RewardBasedVideoAd: one shared rewarded video; loads one frame after LoadAd; shown, it opens, and on the next frame completes, grants its reward and closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd _instance;
        bool _loading, _loaded, _showing;
        string _adUnitId;

        static RewardBasedVideoAd() { Engine.BeforeReset += () => _instance = null; }

        /// <summary>The one rewarded video of the app; a fresh one after Engine.Reset().</summary>
        public static RewardBasedVideoAd Instance => _instance ??= new RewardBasedVideoAd();

        RewardBasedVideoAd() { }

        /// <summary>
        /// No failure event exists here; the real rewarded video also raises OnAdFailedToLoad.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdCompleted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            if (_loading || _showing) return;
            _loading = true;
            Engine.NextFrame(() =>
            {
                if (this != _instance) return;
                _loading = false;
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => _loaded;

        public void Show()
        {
            if (!_loaded || _showing) { Debug.Log("GoogleMobileAds: rewarded video " + _adUnitId + " is not ready"); return; }
            _loaded = false;
            _showing = true;
            Engine.NextFrame(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                Engine.NextFrame(() =>
                {
                    _showing = false;
                    OnAdCompleted?.Invoke(this, EventArgs.Empty);
                    // Every show grants type "reward", amount 1; the real ad grants the reward set
                    // up for its ad unit.
                    OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }
    }
}
