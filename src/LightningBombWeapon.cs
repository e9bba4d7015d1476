/*
 * Combines LightningWeapon and BombWeapon. When bought, it fires one lightning bomb at the world
 * origin and reports itself empty at once. It skips the ammo and vehicle checks of BombWeapon.
 */
using UnityEngine;

namespace ColonialDefense
{
	public class LightningBombWeapon : BombWeapon, IWeaponCombo 
	{
		System.Type[] _comboTypes;
		public System.Type[] ComboParts
		{
			get
			{
				// The combo parts array is built on first access and reused afterwards.
				if(_comboTypes == null)
					_comboTypes = new System.Type[] { typeof(LightningWeapon), typeof(BombWeapon) };
				return _comboTypes;
			}
		}

		public override void OnPurchase()
		{
			FireWeapon(Vector2.zero);
		}

		public override void FireWeapon(Vector2 targetPoint)
		{
			Instantiate(BombPrefab, targetPoint.ToV3(), Quaternion.identity);
			TriggerWeaponEmpty();
		}
	}
}
