// Stand-in for Firebase.Analytics.FirebaseAnalytics: each event is written to the log.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Debug.Log("FirebaseAnalytics.LogEvent: " + name);
    }
}
