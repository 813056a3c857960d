// Stand-in for GoogleMobileAds.Api.InterstitialAd: loads one frame after LoadAd; shown, it opens and closes on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        readonly string _adUnitId;
        bool _loading, _loaded, _showing, _destroyed;

        /// <summary>
        /// Loading never fails in this stub, and none of these events reports a failure; the real
        /// ad also raises OnAdFailedToLoad.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { _adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (_destroyed || _loading || _showing) return;
            _loading = true;
            Engine.NextFrame(() =>
            {
                _loading = false;
                if (_destroyed) return;
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => _loaded && !_destroyed;

        public void Show()
        {
            if (!IsLoaded() || _showing) { Debug.Log("GoogleMobileAds: interstitial " + _adUnitId + " is not ready"); return; }
            _loaded = false;
            _showing = true;
            Engine.NextFrame(() =>
            {
                if (_destroyed) return;
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                Engine.NextFrame(() =>
                {
                    _showing = false;
                    if (!_destroyed) OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        public void Destroy() { _destroyed = true; _loaded = false; }
    }
}
