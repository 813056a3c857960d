// Stand-in for GoogleMobileAds.Api.MobileAds: SDK start-up.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Only logs here; the real call starts the Mobile Ads SDK.
        /// </summary>
        public static void Initialize(string appId)
        {
            Debug.Log("GoogleMobileAds: initialized with app id " + appId);
        }
    }
}
