using System;
using ColonialDefense;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Menu parts the code has no menu script for: the settings buttons (MainMenu and the pause
    /// menu's settings panel), the store with the five InAppPurchase items, the lives text, and
    /// the survival buttons' life check.
    /// </summary>
    public static class MenuItems
    {
        private static bool _logsRefusals;

        /// <summary>SoundFx, Music and Notifications: each flips its AppSettings value; Label shows it.</summary>
        public static void Settings(Transform parent)
        {
            Toggle("SoundFx", parent, "Sound effects", () => AppSettings.Instance.PlaySoundFx, v => AppSettings.Instance.PlaySoundFx = v);
            Toggle("Music", parent, "Music", () => AppSettings.Instance.PlayBgm, v => AppSettings.Instance.PlayBgm = v);
            Toggle("Notifications", parent, "Notifications", () => AppSettings.Instance.NotificationsEnabled, v => AppSettings.Instance.NotificationsEnabled = v);
        }

        private static void Toggle(string name, Transform parent, string label, Func<bool> get, Action<bool> set)
        {
            Text text = null;
            var button = Ui.Button(name, parent, () =>
            {
                set(!get());
                text.text = label + ": " + (get() ? "on" : "off");
            });
            text = Ui.Text("Label", button.transform, label + ": " + (get() ? "on" : "off"));
        }

        /// <summary>
        /// A Store button that opens StorePanel and starts the billing service, the panel holding the
        /// five items (button named by the id IAPManager uses) and StoreClose. The panel starts
        /// inactive, so each item subscribes to IAPReady as it opens, before the service answers.
        /// </summary>
        public static void Store(Transform parent)
        {
            GameObject panel = null;
            Ui.Button("Store", parent, () =>
            {
                panel.SetActive(true);
                if (!_logsRefusals)
                {
                    // The billing stand-in answers silently; this shows its answer.
                    _logsRefusals = true;
                    Unibiller.onPurchaseFailed += item => Debug.Log("Store: " + (item == null ? "no item" : item.Id) + " not bought, the store answered unpaid");
                }
                IAPManager.Instance.InitilizeInAppPurchases();
            });
            panel = Ui.Panel("StorePanel", parent, false);
            Item<RefillLives>(panel.transform, "RefillLives", true);
            Item<UnlimmitedLives>(panel.transform, "UnlimitedLives", false);
            Item<NoAds>(panel.transform, "NoAds", false);
            Item<ProVersion>(panel.transform, "Pro", false);
            Item<AllWeapons>(panel.transform, "AllWeapons", false);
            Ui.Button("StoreClose", panel.transform, () => panel.SetActive(false));
        }

        private static void Item<T>(Transform panel, string id, bool consumable) where T : InAppPurchase
        {
            var button = Ui.Button(id, panel, null);
            var item = button.gameObject.AddComponent<T>();
            item.PurchaseName = id;
            item.IsConsumeable = consumable;
            item.IAPButton = button;
            button.onClick.AddListener(item.AttemptPurcahse);
        }

        public static void Lives(Transform parent)
        {
            Ui.Node("LivesText", parent, typeof(Text), typeof(LivesText));
        }
    }

    /// <summary>Lives and the time to the next one, from LiveTracker each frame.</summary>
    public class LivesText : MonoBehaviour
    {
        private void Update()
        {
            var lives = LiveTracker.Instance;
            TimeSpan next = lives.TimeUntillNextLife;
            GetComponent<Text>().text = lives.Lives == lives.MaxLives
                ? string.Format("Lives {0}/{1}", lives.Lives, lives.MaxLives)
                : string.Format("Lives {0}/{1}, next life in {2}:{3:00}", lives.Lives, lives.MaxLives, (int)next.TotalMinutes, next.Seconds);
        }
    }

    /// <summary>
    /// On a button that starts a survival run, which costs a life: interactable only while
    /// LiveTracker.HasLives. Reading TimeUntillNextLife first brings in the lives regained since.
    /// </summary>
    public class NeedsLife : MonoBehaviour
    {
        private void OnEnable()
        {
            Update();
        }

        private void Update()
        {
            var lives = LiveTracker.Instance;
            TimeSpan untilNext = lives.TimeUntillNextLife;
            GetComponent<Button>().interactable = lives.HasLives;
        }
    }
}
