/*
 * Keeps three on/off preferences (sound effects, background music, notifications) in memory and
 * mirrors them to PlayerPrefs as 1 or 0. A lazily created single instance applies first-run
 * defaults when no setup marker exists, then loads the stored values. Each setter saves only on a
 * real change and then raises OnSettingsChanged.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class AppSettings
    {
        private const string _firstTimeSetupKey = "FirstTimeSetup";
        private const string _PlaySfxKey = "SoundFX";
        private const string _playBgmKey = "BackgroundMusic";
        private const string _notificationsKey = "Notifications";

        private static AppSettings _instance;

        private bool _playSoundFx;
        private bool _playBgm;
        private bool _notifications;

        private AppSettings()
        {
            // FirstTimeSetup writes this marker, so the defaults are applied only on a run that
            // finds it absent.
            if (!PlayerPrefs.HasKey(_firstTimeSetupKey))
            {
                FirstTimeSetup();
            }

            LoadPreferences();
        }

        public static AppSettings Instance
        {
            get
            {
                // Creation waits for first access, so the PlayerPrefs reads and any purchase
                // restore happen then.
                if (_instance == null)
                {
                    _instance = new AppSettings();
                }

                return _instance;
            }
        }

        public bool PlaySoundFx
        {
            get => _playSoundFx;
            set
            {
                // An equal value returns early, so redundant sets cause no save and no event.
                if (value == _playSoundFx)
                {
                    return;
                }

                _playSoundFx = value;

                PlayerPrefs.SetInt(_PlaySfxKey, value ? 1 : 0);
                PlayerPrefs.Save();

                OnSettingsChanged?.Invoke();
            }
        }

        public bool PlayBgm
        {
            get => _playBgm;
            set
            {
                if (value == _playBgm)
                {
                    return;
                }

                _playBgm = value;

                PlayerPrefs.SetInt(_playBgmKey, value ? 1 : 0);
                PlayerPrefs.Save();

                OnSettingsChanged?.Invoke();
            }
        }

        public bool NotificationsEnabled
        {
            get => _notifications;
            set
            {
                if (value == _notifications)
                {
                    return;
                }

                _notifications = value;

                PlayerPrefs.SetInt(_notificationsKey, value ? 1 : 0);
                PlayerPrefs.Save();

                OnSettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// The empty starting handler keeps the event non-null before anyone subscribes.
        /// </summary>
        public event System.Action OnSettingsChanged = () => { };

        private void LoadPreferences()
        {
            // GetInt returns 0 for a missing key, so any value other than 1 reads as off.
            _playSoundFx = PlayerPrefs.GetInt(_PlaySfxKey) == 1;
            _playBgm = PlayerPrefs.GetInt(_playBgmKey) == 1;
            _notifications = PlayerPrefs.GetInt(_notificationsKey) == 1;
        }

        private void FirstTimeSetup()
        {
            // Sound effects and music default to on and notifications to off; the marker is set
            // last.
            IAPManager.Instance.RestorePurchases();
            PlayerPrefs.SetInt(_PlaySfxKey, 1);
            PlayerPrefs.SetInt(_playBgmKey, 1);
            PlayerPrefs.SetInt(_notificationsKey, 0);
            PlayerPrefs.SetInt(_firstTimeSetupKey, 1);
            PlayerPrefs.Save();
        }
    }
}
