using UnityEngine;
using UnityEngine.UI;
using System;

namespace ColonialDefense
{
    /// <summary>
    /// One slot of the weapon bar: buys its weapon when clicked and forms a combo when another
    /// slot's icon is dropped on it (WeaponDropComponent). The icon is a direct child of the slot, as
    /// WeaponDropComponent expects of the dragged object.
    /// </summary>
    public class WeaponSlot : MonoBehaviour
    {
        public Image WeaponIcon;
        /// <summary>
        /// Covers the icon while the weapon cools down; its vertical scale is the cooldown left.
        /// </summary>
        public Image CooldownOverlay;
        public Text CostText;
        /// <summary>
        /// Shown while this slot's weapon is active, alone or as part of a combo.
        /// </summary>
        public GameObject ActiveIndicator;

        public Sprite UISpriteLocked;

        private WeaponManager _weaponManager;
        private bool _isUnlocked;

        public SpecialWeaponBase AssignedWeapon { get; private set; }

        /// <summary>
        /// The icon of the assigned weapon; shown when it can be bought.
        /// </summary>
        public Sprite UISpriteEnabled { get; private set; }

        /// <summary>
        /// The icon of the assigned weapon while it cools down.
        /// </summary>
        public Sprite UISpriteDisabled { get; private set; }

        private void Start()
        {
            _weaponManager = FindObjectOfType<WeaponManager>();
            _weaponManager.OnComboDragStart += OnComboDragStart;
            _weaponManager.OnComboDragStop += OnComboDragStop;
        }

        /// <summary>
        /// forceUnlock makes the slot usable whatever the save holds; otherwise it is unlocked only
        /// when the player has unlocked the weapon's type or bought all weapons.
        /// </summary>
        public void AssignWeapon(SpecialWeaponBase weapon, bool forceUnlock)
        {
            AssignedWeapon = weapon;
            UISpriteEnabled = weapon.UISpriteEnabled;
            UISpriteDisabled = weapon.UISpriteDisabled;
            CostText.text = weapon.GemCost.ToString();

            var save = PlayerProgressTracker.Instance.PlayerSave;
            _isUnlocked = forceUnlock || save.UnlockedWeaponTypes.Contains(weapon.GetType()) || IAPManager.Instance.AllWeapons;
        }

        /// <summary>
        /// Unlocks the slot for this level only (a weapon pickup); nothing is saved.
        /// </summary>
        public void ForceUnlock()
        {
            _isUnlocked = true;
            FindObjectOfType<WeaponBarUIController>().NotifyNewWeapon();
        }

        public void OnActiveWeaponChanged(Type[] types)
        {
            ActiveIndicator.SetActive(Array.IndexOf(types, AssignedWeapon.GetType()) >= 0);
        }

        #region Buttons

        /// <summary>
        /// Called by the slot's button.
        /// </summary>
        public void OnClick()
        {
            if (!_isUnlocked)
            {
                return;
            }

            _weaponManager.AttemptWeaponPurchase(this);
        }

        /// <summary>
        /// This slot is the drop target; other is the slot whose icon was dragged onto it.
        /// </summary>
        public void AttemptComboWith(WeaponSlot other)
        {
            if (!_isUnlocked || !other._isUnlocked)
            {
                return;
            }

            _weaponManager.AttemptCombo(this, other);
        }

        /// <summary>
        /// Called when dragging of this slot's icon begins (an EventTrigger's BeginDrag on the icon).
        /// </summary>
        public void StartDrag()
        {
            if (!_isUnlocked)
            {
                return;
            }

            _weaponManager.CurrentDragWeapon = AssignedWeapon;
            _weaponManager.CurrentDragCost = AssignedWeapon.GemCost;
            _weaponManager.TriggerWeaponDragStart();
        }

        /// <summary>
        /// Called when dragging of this slot's icon ends (EndDrag), dropped or not.
        /// </summary>
        public void EndDrag()
        {
            _weaponManager.CurrentDragWeapon = null;
            _weaponManager.CurrentDragCost = 0;
            _weaponManager.TriggerWeaponDragEnd();
        }

        #endregion

        #region Drag Events

        /// <summary>
        /// While a slot is dragged the others show what the combo with them would cost.
        /// </summary>
        private void OnComboDragStart()
        {
            if (_weaponManager.CurrentDragWeapon == AssignedWeapon)
            {
                return;
            }

            CostText.text = (_weaponManager.CurrentDragCost + AssignedWeapon.GemCost).ToString();
        }

        private void OnComboDragStop()
        {
            CostText.text = AssignedWeapon.GemCost.ToString();
        }

        #endregion

        private void Update()
        {
            // Nothing to show until WeaponManager's Start has assigned the weapon.
            if (AssignedWeapon == null)
            {
                return;
            }

            CooldownOverlay.transform.localScale = new Vector3(1f, AssignedWeapon.CooldownPercentage, 1f);

            if (!_isUnlocked)
            {
                WeaponIcon.sprite = UISpriteLocked;
            }
            else if (AssignedWeapon.IsOffCooldown)
            {
                WeaponIcon.sprite = UISpriteEnabled;
            }
            else
            {
                WeaponIcon.sprite = UISpriteDisabled;
            }
        }
    }
}
