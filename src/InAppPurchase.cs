/*
 * Drives a store item button from its catalogue entry and purchase state. OnEnable subscribes to
 * the IAP manager's ready event. The ready handler finds the Unibiller item whose Id equals
 * PurchaseName, sets the button's interactivity and colour, then refreshes them again after each
 * finished purchase. Clicks go through AttemptPurcahse, which re-checks CanPurcahse before
 * starting the purchase. Subclasses supply the purchase, restore and load hooks and may tighten
 * CanPurcahse.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    public abstract class InAppPurchase : MonoBehaviour
    {
        /// <summary>
        /// Must equal a catalogue item's Id; with no match, Item stays null and the button is
        /// disabled and greyed.
        /// </summary>
        public string PurchaseName;
        /// <summary>
        /// Consumables never count as purchased, so the base rules keep them buyable.
        /// </summary>
        public bool IsConsumeable;

        public Button IAPButton;
        private Image _iapButtonImage;
        public PurchasableItem Item { get; private set; }

        public string Name;
        public string Description;
        public Sprite Icon;

        public abstract void OnPurcahse();
        public abstract void OnRestore();
        public abstract void OnLoad();

        protected virtual void OnEnable()
        {
            // The tinted Image is taken from this GameObject, not from IAPButton.
            _iapButtonImage = GetComponent<Image>();
            IAPManager.Instance.IAPReady += OnIAPReady;
        }

        private void OnIAPReady()
        {
            // Linear scan of the catalogue; the first item with a matching Id wins.
            foreach (var purchasableItem in Unibiller.AllPurchasableItems)
            {
                if (purchasableItem.Id == PurchaseName)
                {
                    Item = purchasableItem;
                    Debug.Log("Found item " + Item.name);
                    break;
                }
            }

            if (Item == null)
            {
                Debug.Log("Failed to find item ID " + PurchaseName);
            }

            // Refreshed once now, and then again each time a purchase finishes.
            UpdateButtonState();
            IAPManager.Instance.OnPurcahseFinished += UpdateButtonState;

        }

        private void OnDisable()
        {
            IAPManager.Instance.OnPurcahseFinished -= UpdateButtonState;

        }

        private void UpdateButtonState()
        {
            if (IAPButton == null)
            {
                return;
            }

            // An owned non-consumable gets a disabled green button.
            if (IsPurcahsed && _iapButtonImage != null)
            {
                IAPButton.interactable = false;
                _iapButtonImage.color = Color.green;
                return;
            }

            // With no catalogue match the button is disabled and grey.
            if (Item == null)
            {
                IAPButton.interactable = false;
                _iapButtonImage.color = Color.grey;

                return;
            }
            var canPurchase = CanPurcahse();

            IAPButton.interactable = canPurchase;
            // For example, a found consumable gives an interactable white button; a refused
            // subclass rule gives a disabled grey one.
            _iapButtonImage.color = canPurchase ? Color.white : Color.grey;
        }

        /// <summary>
        /// Re-checks CanPurcahse so a click cannot start a purchase the current rules refuse.
        /// </summary>
        public virtual void AttemptPurcahse()
        {
            if (!CanPurcahse())
            {
                return;
            }
            Unibiller.initiatePurchase(Item, string.Empty);
        }

        protected virtual bool CanPurcahse()
        {
            // Base rule: consumables are always allowed, and non-consumables only until owned.
            if (IsConsumeable)
            {
                return true;
            }

            if (IsPurcahsed)
            {
                return false;
            }

            return true;
        }

        protected bool IsPurcahsed
        {
            get
            {
                if (IsConsumeable)
                {
                    return false;
                }
                // Owned once Unibiller reports at least one purchase of Item.
                return Unibiller.GetPurchaseCount(Item) > 0;
            }
        }
    }
}
