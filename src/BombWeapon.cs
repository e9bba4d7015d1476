/*
 * Drops a bomb prefab at a tapped point and uses one ammo per bomb. It calls TriggerWeaponEmpty
 * when the last bomb is used. The lifecycle overrides only pass through to the base weapon.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class BombWeapon : SpecialWeaponBase
    {
        public GameObject BombPrefab;

        public override void FireWeapon(Vector2 targetPoint)
        {
            // The weapon does not fire with no ammo left.
            if (RemainingAmmo <= 0f) return;

            Collider2D[] hits;
            // The weapon also does not fire when any Vehicle collider lies within 1 unit of the
            // target point.
            hits = Physics2D.OverlapCircleAll(targetPoint, 1f, LayerMasks.Vehicle);
            if (hits.Length > 0)
                return;

            // Fire the weapon
            Instantiate(BombPrefab, targetPoint.ToV3(), Quaternion.identity);
            RemainingAmmo--;

            // Clean up if we're out of ammo
            if (RemainingAmmo <= 0f)
            {
                TriggerWeaponEmpty();
                return;
            }
        }

        public override void OnBecomeActive()
        {
            base.OnBecomeActive();
        }

        public override void OnWeaponFinished()
        {
            base.OnWeaponFinished();
        }

        public override void OnPurchase()
        {
            base.OnPurchase();
        }

        public override void OnBecomeInactive()
        {
            base.OnBecomeInactive();
        }
    }
}
