/*
 * A combo of a laser weapon and a turret weapon. Firing places a turret at the target point with
 * identity rotation and uses one ammo. TriggerWeaponEmpty is called after every shot, and swipes
 * are ignored, so the base swipe placement never runs.
 */
using System;
using UnityEngine;

namespace ColonialDefense
{

    public class LaserTurretWeapon : TurretWeapon, IWeaponCombo
    {
        private Type[] _comboTypes;

        public Type[] ComboParts
        {
            get
            {
                if (_comboTypes == null)
                {
                    _comboTypes = new Type[] { typeof(LaserWeapon), typeof(TurretWeapon) };
                }
                return _comboTypes;
            }
        }

        public override void FireWeapon(Vector2 targetPoint)
        {
            Instantiate(TurretPrefab, VectorExtentions.ToV3(targetPoint), Quaternion.identity);
            RemainingAmmo--;
            TriggerWeaponEmpty();
        }

        public override void OnSwipe(SwipePoint start, SwipePoint end){}

        public override void OnSwipeFinished(InputSwipe swipe){}

    }
}
