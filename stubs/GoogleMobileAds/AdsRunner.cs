// Stand-in for the Google Mobile Ads plug-in's main-thread dispatcher: runs the SDK's callbacks on a later Engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    /// <summary>A hidden DontDestroyOnLoad object, made on demand, whose Update runs the callbacks that are due.</summary>
    internal sealed class AdsRunner : MonoBehaviour
    {
        static AdsRunner _runner;
        static readonly List<(int due, Action act)> _queue = new List<(int, Action)>();
        internal static event Action Resetting;

        static AdsRunner()
        {
            Engine.BeforeReset += () => { _queue.Clear(); _runner = null; Resetting?.Invoke(); };
        }

        /// <summary>Runs the action during the next Engine frame.</summary>
        internal static void NextFrame(Action act)
        {
            if (_runner == null)
            {
                var go = new GameObject("GoogleMobileAdsRunner") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<AdsRunner>();
            }
            _queue.Add((Time.frameCount + 1, act));
        }

        void Update()
        {
            foreach (var item in _queue.FindAll(q => q.due <= Time.frameCount))
            {
                _queue.Remove(item);
                try { item.act(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
