/*
 * Keeps one interstitial-ad manager alive across scenes. The first instance to run Start becomes
 * Instance, and later copies destroy their objects. LoadNewAd requests a platform-specific ad
 * unless the player owns the no-ads purchase. A finished load sets IsAdReady and raises
 * OnAdLoaded. Closing the ad destroys it and raises OnAdClosedEvent, but nothing reloads, so
 * callers must call LoadNewAd again.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace ColonialDefense
{
    public class AdManager : MonoBehaviour
    {
        #region Inspector props
        #endregion

        #region Private consts

        private const string TEST_ADD_ID = "ca-app-pub-3940256099942544/6300978111";
        private const string ANDROID_ADD_ID = "YOUR_ANDROID_AD_UNIT_ID";
        private const string IOS_ADD_ID = "YOUR_IOS_AD_UNIT_ID";

        #endregion

        #region Private props

        private InterstitialAd _add;

        #endregion

        #region Event handlers

        public event Action OnAdLoaded;
        public event Action OnAdClosedEvent;

        #endregion

        #region Public methods

        /// <summary>
        /// Null until the first AdManager's Start has run.
        /// </summary>
        public static AdManager Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Constructors

        #endregion

        #region Public getters

        #endregion

        #region Singleton

        private static AdManager _instance = null;

        #endregion

        #region Private methods

        private void Start()
        {
            // A second manager arriving with a later scene removes itself, leaving the existing
            // instance and its ad in place.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad(this);
            }

            LoadNewAd();
        }

        /// <summary>
        /// Removes every close subscriber at once, including those added by other objects.
        /// </summary>
        public void ResetOnAdClosed()
        {
            OnAdClosedEvent = null;
        }

        public void LoadNewAd()
        {
            // With the no-ads purchase nothing is created or requested, so OnAdLoaded does not
            // fire for this call.
            if (IAPManager.Instance.NoAds)
            {
                return;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    _add = new InterstitialAd(IOS_ADD_ID);
                    break;

                case RuntimePlatform.Android:
                    _add = new InterstitialAd(ANDROID_ADD_ID);
                    break;

                // Any other platform, such as the editor, uses the Android unit.
                default:
                    _add = new InterstitialAd(ANDROID_ADD_ID);
                    break;
            }

            AdRequest request =
                new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID_1")
                .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
                .Build();

            // Handlers are attached to this new ad object before LoadAd so its loaded and closed
            // events reach this manager.
            _add.AdLoaded += OnAddLoaded;
            _add.AdClosed += OnAdClosed;

            _add.LoadAd(request);
        }

        public bool IsAdReady { get; private set; }

        public void ShowAd()
        {
            if (!IsAdReady)
            {
                return;
            }

            // Cleared before Show so a second call cannot show the same ad again before a new one
            // loads.
            IsAdReady = false;
            _add.Show();
        }

        private void OnAddLoaded(object sender, EventArgs e)
        {
            IsAdReady = true;

            if (OnAdLoaded != null)
            {
                OnAdLoaded();
            }
        }
        
        private void OnAdClosed(object sender, EventArgs e)
        {
            _add.Destroy();
            if (OnAdClosedEvent != null)
            {
                OnAdClosedEvent();
            }
        }

        private void Update()
        {
        }

        #endregion

        #region Event listeners

        #endregion

        #region Coroutines

        #endregion
    }
}
