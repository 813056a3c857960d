// Stand-in for GoogleMobileAds.Api.AdRequest and its Builder.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public List<string> TestDevices { get; }

        AdRequest(Builder b) { TestDevices = new List<string>(b._testDevices); }

        public class Builder
        {
            internal readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId) { _testDevices.Add(deviceId); return this; }
            public AdRequest Build() => new AdRequest(this);
        }
    }
}
