/*
 * Routes player input to the active weapon and switches between the default weapon, special
 * weapons and combo weapons. Start subscribes to tap and swipe input, and a tap first collects
 * gems and weapon pickups near the point before firing. AttemptWeaponPurchase and AttemptCombo
 * spend gems, swap CurrentWeapon and broadcast the active types in a two-slot array. When a weapon
 * reports empty, OnWeaponEmpty cools down both combo parts and falls back to the default weapon. A
 * combo's first use shows a tutorial that pauses play and blocks weapon use until it closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;


namespace ColonialDefense
{
    /// <summary>
    /// Handles the state of the player's weapon
    /// </summary>
    public class WeaponManager : MonoBehaviour
    {
        /// <summary>
        /// Carries the active types: [0] is the single weapon or first combo part, [1] is the
        /// second part or null. The same array instance is passed each time.
        /// </summary>
        public event Action<Type[]> OnActiveWeaponChanged;
        /// <summary>
        /// Raised with a weapon type and a cooldown; each special weapon hooked up in
        /// SetupCallbacks starts its cooldown only when the type equals its own.
        /// </summary>
        public event Action<Type, float> OnComboCooldown;
        public event Action OnComboDragStart;
        public event Action OnComboDragStop;
        public event Action OnComboActivated;

        public GameObject DefaultWeapon;
        private IWeaponInterface _defaultWeaponInterface;

        public List<SpecialWeaponBase> SpecialWeapons;
        public List<SpecialWeaponBase> ComboWeapons;
        private Stack<SpecialWeaponBase> _previousWeaponStack;
        public int MaxSpecialWeapons = 6;

        public bool CanUseWeapons { get; set; }
        public IWeaponInterface CurrentWeapon { get; private set; }
        public WeaponBarUIController WeaponUI;

        public AudioClip WeaponPurchaseSound;

        public WeaponUnlockedPopup ComboTutorial;

        private Type[] _currentWeaponTypes;
        /// <summary>
        /// When set, only a weapon or combo of exactly this type can be bought; null allows any
        /// type.
        /// </summary>
        public Type OnlyValidType;
        /// <summary>
        /// Set when a combo is activated and cleared when the current weapon empties.
        /// </summary>
        private bool _isCurrentWeaponCombo;
        /// <summary>
        /// Ensures the tutorial popup handlers are added only once per manager.
        /// </summary>
        private bool _hasComboTutorialHandlers;

        private void Awake()
        {
            // Two slots: a single weapon in [0] with [1] null, or the two combo parts.
            _currentWeaponTypes = new Type[2];
            _previousWeaponStack = new Stack<SpecialWeaponBase>();
            
        }

        // Use this for initialization
        private void Start()
        {
            // Also switched off and on by the combo tutorial popup.
            CanUseWeapons = true;
            // Slots and callbacks are set up from the list before the size check further down
            // trims it.
            WeaponUI.SetupSlots(SpecialWeapons);
            SetupCallbacks();


            InputController.Input.OnTapDown += OnTapDown;
            InputController.Input.OnSwipeMoved += OnSwipe;
            InputController.Input.OnSwipeFinished += OnSwipeFinished;

            // IsWeaponEquiped compares against this reference, so CurrentWeapon must start as the
            // default before any purchase attempt.
            _defaultWeaponInterface = DefaultWeapon.GetComponent(typeof (IWeaponInterface)) as IWeaponInterface;
            CurrentWeapon = _defaultWeaponInterface;
            
#region Misc Checks

            if (SpecialWeapons.Count > MaxSpecialWeapons)
            {
                Debug.LogError("Too many weapons on weapon controller");
                // Trims from the end; for example, 8 weapons with a limit of 6 drops the last two.
                while (SpecialWeapons.Count > MaxSpecialWeapons)
                {
                    SpecialWeapons.RemoveAt(SpecialWeapons.Count - 1);
                }
            }
#endregion
        }

        /// <summary>
        /// Sets up events such as cooldown and empty
        /// </summary>
        private void SetupCallbacks()
        {
            foreach (var weapon in SpecialWeapons)
            {
                weapon.OnWeaponEmpty += OnWeaponEmpty;

                // Copies the loop variable so each lambda captures its own weapon and compares the
                // raised type against that weapon's type.
                var wep = weapon;
                OnComboCooldown += (Type t, float c) =>
                {
                    if (wep.GetType() == t)
                    {
                        wep.TriggerCooldownAsPartOfComob(c);
                    }
                };
            }

            // Combo weapons get only the empty callback; cooldowns are applied to their part types
            // instead.
            foreach (var w in ComboWeapons)
            {
                w.OnWeaponEmpty += OnWeaponEmpty;
            }
        }

        #region Tap Down/ Single fire
        private void OnTapDown(Vector2 point, int touchID)
        {
            if (!CanUseWeapons)
            {
                return;
            }

            // Only touch IDs 0 and 1 are handled, so further fingers are ignored.
            if (touchID > 1)
            {
                return;
            }

			/// Get all pickups within a circle and grab them:

            foreach (var pickup in Physics2D.OverlapCircleAll(point, 1, LayerMasks.Pickup))
            {
                // Looks at pickup-layer colliders within radius 1 of the tap; a gem on a collider
                // takes priority over a weapon pickup on the same one.
                var gem = pickup.GetComponent<Gem>();
                var weaponPickup = pickup.GetComponent<WeaponPickup>();

                if (!gem && !weaponPickup)
                {
                    continue;
                }

                if (gem)
                {
                    gem.Grab();
                }
                else if (weaponPickup)
                {
                    // The pickup unlocks its weapon type in the bar UI and is destroyed so it
                    // cannot be collected twice.
                    UnlockWeaponType(weaponPickup.WeaponType);
                    Destroy(weaponPickup.gameObject);
                }
            }

            // Fires even if the tap also collected something.
            CurrentWeapon.FireWeapon(point);
        }

        public void DropWeaponPickup()
        {
        }
        #endregion

        public void UnlockWeaponType(Type type)
        {
            // Looks up the bar controller in the scene on each call rather than using WeaponUI.
            var weaponController = FindObjectOfType<WeaponBarUIController>();
            weaponController.ForceWeaponUnlock(type);
        }

        #region Mouse Drag

        private void OnSwipe(SwipePoint start, SwipePoint finish, int touchID)
        {
            if (!CanUseWeapons)
            {
                return;
            }

            // The weapon sees the swipe segment first; then any gems the segment crosses are
            // grabbed.
            CurrentWeapon.OnSwipe(start, finish);

            foreach (var pickup in Physics2D.LinecastAll(start.Point, finish.Point, LayerMasks.Pickup))
            {
                var gem = pickup.transform.GetComponent<Gem>();
                if (!gem)
                {
                    continue;
                }

                gem.Grab();
            }
        }

        private void OnSwipeFinished(InputSwipe swipe)
        {
            CurrentWeapon.OnSwipeFinished(swipe);
        }
        #endregion

        #region Weapon Combos & Switching Controller

        public void AttemptWeaponPurchase(WeaponSlot weapon)
        {
            if (!CanUseWeapons)
            {
                return;
            }

            // Purchases are allowed only while the default weapon is current, so a special or
            // combo must empty first.
            if (IsWeaponEquiped)
            {
                return;
            }
            var targetWeapon = weapon.AssignedWeapon;
            if (!targetWeapon.CanPurchase())
            {
                return;
            }

            if (!targetWeapon.IsOffCooldown)
            {
                return;
            }

            if (OnlyValidType != null)
            {
                if (targetWeapon.GetType() != OnlyValidType)
                {
                    return;
                }
            }

            // Gems are spent only after every other check passes, so a refused attempt costs
            // nothing; a false result means the spend did not go through.
            if (!ScoreManager.Instance.SpendGems(targetWeapon.GemCost))
            {
                return;
            }


            AudioUtilities.Play(WeaponPurchaseSound);

			/// Save reference to current weapon so we can set it back to current.
            var previousWeapon = CurrentWeapon as SpecialWeaponBase;
            // The cast yields null for the default weapon, which is then neither pushed nor
            // deactivated.
            if (previousWeapon != null)
            {
                _previousWeaponStack.Push(previousWeapon);
                previousWeapon.OnBecomeInactive();
            }

            CurrentWeapon = targetWeapon;



            targetWeapon.OnPurchase();
            targetWeapon.OnBecomeActive();
            // For example, buying a weapon records [its type, null].
            _currentWeaponTypes[0] = CurrentWeapon.GetType();
            _currentWeaponTypes[1] = null;

            if (OnActiveWeaponChanged != null)
            {
                OnActiveWeaponChanged(_currentWeaponTypes);
            }
        }

        public void AttemptCombo(WeaponSlot weaponA, WeaponSlot weaponB)
        {
            if (!CanUseWeapons)
            {
                return;
            }

            if (IsWeaponEquiped)
            {
                return;
            }

            var wepA = weaponA.AssignedWeapon;
            var wepB = weaponB.AssignedWeapon;

            // Both parts must be off cooldown; only the combo weapon's own CanPurchase is checked
            // further down.
            if (!wepA.IsOffCooldown || !wepB.IsOffCooldown)
            {
                return;
            }

            var weaponTypeA = wepA.GetType();
            var weaponTypeB = wepB.GetType();


            // Slot order does not matter: (A, B) and (B, A) both match a combo whose parts are [A,
            // B].
            var comboWeapon = FindComboWeapon(weaponTypeA, weaponTypeB);

            if (comboWeapon == null)
            {
                Debug.Log("Invalid weapon combo");
                return;
            }

            if (OnlyValidType != null)
            {
                if (comboWeapon.GetType() != OnlyValidType)
                {
                    return;
                }
            }

            if (!comboWeapon.CanPurchase())
            {
                return;
            }



            // The price is the sum of both parts' GemCost, for example 3 + 5 = 8 gems, not a cost
            // of the combo weapon itself.
            if (!ScoreManager.Instance.SpendGems(wepA.GemCost + wepB.GemCost))
            {
                return;
            }
            
            _isCurrentWeaponCombo = true;

            // The part types are recorded rather than the combo type, so OnWeaponEmpty can put
            // both parts on cooldown.
            _currentWeaponTypes[0] = weaponTypeA;
            _currentWeaponTypes[1] = weaponTypeB;

            // Raised before CurrentWeapon switches, unlike in AttemptWeaponPurchase, so listeners
            // reading CurrentWeapon here still see the old weapon.
            if (OnActiveWeaponChanged != null)
            {
                OnActiveWeaponChanged(_currentWeaponTypes);
            }

            CurrentWeapon = comboWeapon;
            comboWeapon.OnPurchase();
            comboWeapon.OnBecomeActive();

            if (OnComboActivated != null)
            {
                OnComboActivated();
            }

            var player = PlayerProgressTracker.Instance.PlayerSave;
            // The tutorial appears once per combo type per save; the type is recorded and saved
            // before the popup is shown.
            var shouldShowTutorial = !player.ComboWeaponTutorialsSeen.Contains(comboWeapon.GetType());

            if (shouldShowTutorial)
            {
                player.ComboWeaponTutorialsSeen.Add(comboWeapon.GetType());
                PlayerProgressTracker.Instance.SaveAllData();

                // Handlers are added with the first combo tutorial only, so they never build up.
                if (!_hasComboTutorialHandlers)
                {
                    _hasComboTutorialHandlers = true;
                    ComboTutorial.OnPopupClosed += () =>
                    {
                        CanUseWeapons = true;
                        PuaseManager.UnPauseGame();
                    };
                    ComboTutorial.OnPopupOpen += () =>
                    {
                        CanUseWeapons = false;
                        PuaseManager.PauseGame();
                    };
                }

                // The handlers above pause play and block weapon use while the popup is open, and
                // undo both when it closes.
                ComboTutorial.ShowCombo(comboWeapon.NiceName, comboWeapon.Discription, 
                    weaponA.UISpriteEnabled, weaponB.UISpriteEnabled);
            }
        }

        private bool IsWeaponEquiped
        {
            // Reference comparison: true whenever anything other than the default weapon is
            // current.
            get { return (CurrentWeapon != _defaultWeaponInterface); }
        }

        private SpecialWeaponBase FindComboWeapon(Type weaponA, Type weaponB)
        {
            SpecialWeaponBase result = null;
            // The first matching combo in list order wins.
            foreach (var combo in ComboWeapons)
            {
                // Each combo weapon has to implement IWeaponCombo for its ComboParts to be read.
                var comboInterface = combo as IWeaponCombo;

                if (IsComboForWeapons(weaponA, weaponB, comboInterface.ComboParts))
                {
                    result = combo;
                    break;
                }
            }

            return result;
        }

        private bool IsComboForWeapons(Type weaponA, Type weaponB, Type[] comboParts)
        {
            // Combos defined with anything other than exactly two parts never match; the log uses
            // this manager's object name.
            if (comboParts.Length != 2)
            {
                Debug.Log("combo weapon " + name + " with invalid combo setup");
                return false;
            }

            // Two slots of the same type never form a combo.
            if (weaponA == weaponB)
            {
                return false;
            }

            if (weaponA == comboParts[0] && weaponB == comboParts[1])
            {
                return true;
            }

            if (weaponA == comboParts[1] && weaponB == comboParts[0])
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Drag Events

        /// <summary>
        /// Relays a drag start from the UI to the OnComboDragStart listeners.
        /// </summary>
        public void TriggerWeaponDragStart()
        {
            if (OnComboDragStart != null)
            {
                OnComboDragStart();
            }
        }

        public void TriggerWeaponDragEnd()
        {
            if (OnComboDragStop != null)
            {
                OnComboDragStop();
            }
        }

        #endregion


        public int CurrentDragCost { get; set; }
        public SpecialWeaponBase CurrentDragWeapon { get; set; }

        private void OnWeaponEmpty(SpecialWeaponBase weapon)
        {
            // The emptied weapon is deactivated whether or not it is current.
            weapon.OnBecomeInactive();
            // A non-null [1] means a combo was active: both part types get the emptied weapon's
            // Cooldown, so a cooldown of 10 puts each part on 10.
            if (_currentWeaponTypes[1] != null)
            {
                OnComboCooldown(_currentWeaponTypes[0],weapon.Cooldown);
                OnComboCooldown(_currentWeaponTypes[1], weapon.Cooldown);
            }

            // Only when the current weapon empties does control return to the default, with the
            // types reset to [default type, null].
            if (weapon == CurrentWeapon)
            {
                
                CurrentWeapon = _defaultWeaponInterface;
                _currentWeaponTypes[0] = CurrentWeapon.GetType();
                _currentWeaponTypes[1] = null;
                _isCurrentWeaponCombo = false;

                if (OnActiveWeaponChanged != null)
                {
                    OnActiveWeaponChanged(_currentWeaponTypes);
                }
            }
        }
    }
}
