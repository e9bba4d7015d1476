/*
 * This combo weapon is built from the bomb and turret weapons. A tap places a bomb turret at the
 * point unless a vehicle collider lies within one unit of it. Each placement spends one ammo and
 * starts the cooldown through TriggerWeaponEmpty. Swipes do nothing.
 */
using System;
using UnityEngine;

namespace ColonialDefense
{
	public class BombTurretWeapon : TurretWeapon, IWeaponCombo
	{
		private Type[] _comboTypes;
		
		public Type[] ComboParts
		{
			get
			{
				if (_comboTypes == null)
				{
					// The parts array is built on the first read and the same array is returned
					// after that.
					_comboTypes = new Type[] {typeof(BombWeapon), typeof(TurretWeapon) };
				}
				return _comboTypes;
			}
		}
		
		public override void FireWeapon(Vector2 targetPoint)
		{
			// Check if there's enough space...
			Collider2D[] vehicles = Physics2D.OverlapCircleAll(targetPoint, 1, LayerMasks.Vehicle);

			// A blocked tap places nothing, spends no ammo and starts no cooldown.
			if (vehicles.Length > 0){ return;}

			Instantiate(this.TurretPrefab, targetPoint.ToV3(), Quaternion.identity);
			RemainingAmmo--;

			TriggerWeaponEmpty();
		}

		public override void OnSwipe(SwipePoint start, SwipePoint end) { }
		public override void OnSwipeFinished(InputSwipe swipe) { }
	}
}
