// Stand-in for Google Mobile Ads (GoogleMobileAds.Api: InterstitialAd, AdRequest; the ads SDK and ad network are not
// here): an interstitial that loads at once, shows nothing real (the showing is reported on the console) and closes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public List<string> TestDevices;

        private AdRequest(List<string> testDevices) { TestDevices = testDevices; }

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(new List<string>(testDevices)); }
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;

        private readonly string adUnitId;
        private bool loaded;
        private bool destroyed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { loaded = !destroyed; }

        public bool IsLoaded() { return loaded; }

        // An interstitial shows once: then it is closed and no longer loaded.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("Google Mobile Ads: interstitial shown (ad unit " + adUnitId + "), closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }
}
