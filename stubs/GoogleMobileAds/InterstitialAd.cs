// Stand-in for the GoogleMobileAds plug-in (not the real ad service): a filler interstitial is
// always there; showing it logs that it is on screen and the viewer closes it at once.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            private readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                _testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _isLoaded;

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            _isLoaded = true;
            AdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!_isLoaded)
            {
                return;
            }
            _isLoaded = false;
            UnityEngine.Debug.Log("Interstitial ad on screen (" + _adUnitId + "), closed by the viewer");
            AdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            _isLoaded = false;
        }
    }
}
