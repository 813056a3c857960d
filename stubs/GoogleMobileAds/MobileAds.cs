// Stand-in for GoogleMobileAds.Api.MobileAds: SDK start-up.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static string AppId { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            Debug.Log("GoogleMobileAds: initialized with app id " + appId);
        }
    }
}
