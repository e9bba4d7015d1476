/*
 * Combines SprayWeapon and BombWeapon. As soon as it is bought, it fires one poison bomb at the
 * world origin and then reports itself empty.
 */
using System;
using UnityEngine;

namespace ColonialDefense
{
    public class PoisonBombWeapon : BombWeapon, IWeaponCombo
    {
        System.Type[] _comboTypes;

        public Type[] ComboParts
        {
            get
            {
                // The array is created once, on first access.
                if (_comboTypes == null)
                    _comboTypes = new Type[] { typeof(SprayWeapon), typeof(BombWeapon) };
                return _comboTypes;
            }
        }

        public override void OnPurchase()
        {
            FireWeapon(Vector2.zero);
        }

        /// <summary>
        /// There is no ammo or vehicle check here, so each call places one bomb and calls
        /// TriggerWeaponEmpty.
        /// </summary>
        public override void FireWeapon(Vector2 targetPoint)
        {
            Instantiate(BombPrefab, targetPoint.ToV3(), Quaternion.identity);
            TriggerWeaponEmpty();
        }
    }
}
