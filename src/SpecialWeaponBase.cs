/*
 * This is the base for purchasable special weapons. It holds ammo, gem cost, cooldown and UI
 * sprites, and reports changes through events. Subclasses lower RemainingAmmo, whose setter raises
 * OnAmmoPercentageChanged, and call TriggerWeaponEmpty, which starts the cooldown coroutine and
 * raises OnWeaponEmpty. Combos use TriggerCooldownAsPartOfComob with their own duration instead.
 * IsOffCooldown and CooldownPercentage expose the running timer.
 */
using UnityEngine;
using System.Collections;

namespace ColonialDefense
{
	public abstract class SpecialWeaponBase : MonoBehaviour, IWeaponInterface
	{
		public string NiceName;
		public string Discription;

		public int GemCost = 4;
		public float MaxAmmo = 5;
		public float Cooldown = 5;

		public Sprite UISpriteDisabled;
		public Sprite UISpriteEnabled;

		public event System.Action<SpecialWeaponBase> OnWeaponEmpty;
		public event System.Action<SpecialWeaponBase> OnWeaponEmptyFromCombo;
		public event System.Action OnWeaponOffCooldown;
		public event System.Action<float> OnAmmoPercentageChanged;
		
		private float _cooldownTimer;
		private bool _isOffCooldown = true;

		protected float _remainingAmmo;


		private bool _isOnComboCooldown;
		private float _comboCooldown;
		
		public virtual float RemainingAmmo
		{
			get { return _remainingAmmo; }
			protected set 
			{
				// The event fires only on a real change, so setting the same value again sends no
				// notice.
				if (value != _remainingAmmo)
				{
					_remainingAmmo = value; 
					if (OnAmmoPercentageChanged != null)
					{
						OnAmmoPercentageChanged(this.AmmoPercentage);
					}
				}
			}
		}

		public bool IsOffCooldown
		{
			get { return _isOffCooldown; }
		}

		public float CooldownPercentage
		{
			get 
			{ 
				if (_isOnComboCooldown)
				{
					// The result runs from 1 down to 0 as the timer counts down, divided by
					// whichever duration started it.
					return _cooldownTimer / _comboCooldown;
				}
				else
				{
					return _cooldownTimer / Cooldown; 
				}
			}
		}

		public virtual float AmmoPercentage
		{
			// With MaxAmmo 5 and 2 rounds left, this returns 0.4.
			get { return _remainingAmmo / MaxAmmo; }
		}

		protected virtual void Start()
		{
			// Avoid firing null events....
			if (OnWeaponEmpty == null)
			{
				// Empty handlers keep these events non-null after Start, but the trigger methods
				// still check for null in case they are called earlier.
				OnWeaponEmpty += delegate(SpecialWeaponBase w) { };
			}
			
			if (OnAmmoPercentageChanged == null)
			{
				OnAmmoPercentageChanged += delegate(float a) { };
			}
		}

		public virtual void OnPurchase()
		{
			this.RemainingAmmo = MaxAmmo;
		}

		public abstract void FireWeapon(Vector2 targetPoint);

		public virtual void OnBecomeActive()
		{
		}
		
		public virtual void OnBecomeInactive()
		{
		}
		
		public virtual void OnWeaponFinished()
		{
		}

		public virtual void OnBecamePartOfCombo()
		{
			// A weapon absorbed into a combo loses its own ammo.
			RemainingAmmo = 0;
		}

		protected void TriggerWeaponEmpty()
		{
			// Each call starts another coroutine, and overlapping coroutines share the same timer
			// fields.
			StartCoroutine(CooldownProcedure());

			if (OnWeaponEmpty != null)
			{
				OnWeaponEmpty(this);
			}
		}

		public void TriggerCooldownAsPartOfComob(float comboCooldown)
		{
			StartCoroutine(CooldownProcedure(comboCooldown));

			if (OnWeaponEmptyFromCombo != null)
			{
				OnWeaponEmptyFromCombo(this);
			}
		}

		public virtual void OnSwipe(SwipePoint start, SwipePoint finish)
		{
		}
		
		public virtual void OnSwipeFinished(InputSwipe swipe)
		{
		}

		public virtual bool CanPurchase()
		{
			return true;
		}

		protected virtual IEnumerator CooldownProcedure(float cooldown = -1f)
		{
			_isOffCooldown = false;

			// The default of -1 means the weapon's own Cooldown is used. Any positive value is
			// treated as a combo cooldown: a value of 3 gives a 3 second timer, and
			// CooldownPercentage then divides by 3.
			if (cooldown > 0)
			{
				_isOnComboCooldown = true;
				_comboCooldown = cooldown;
				_cooldownTimer = cooldown;
			}
			else
			{
				_isOnComboCooldown = false;
				_cooldownTimer = Cooldown;
			}

			while (_cooldownTimer > 0)
			{
				// Yielding before subtracting means the trigger frame's deltaTime is not counted.
				yield return null;
				_cooldownTimer -= Time.deltaTime;
			}

			_cooldownTimer = 0;
			_isOffCooldown = true;

			if (OnWeaponOffCooldown != null)
			{
				OnWeaponOffCooldown();
			}
		}
	}
}
