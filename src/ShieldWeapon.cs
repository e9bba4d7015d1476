/*
 * Places shield prefabs on vehicles, as the main or the secondary shield depending on
 * IsSecondaryShield. Firing looks for a vehicle within 2 units of the tapped point that can take
 * the shield, and spends one ammo per shield placed. Purchasing instead places one shield at once
 * on the first vehicle in the level that can take it, then reports the weapon empty. CanPurchase
 * reports whether any vehicle in the current level could take one.
 */
namespace ColonialDefense
{
    using UnityEngine;

    public class ShieldWeapon : SpecialWeaponBase
    {
        public GameObject ShieldPrefab;
        public bool IsSecondaryShield;

        public override void FireWeapon(Vector2 targetPoint)
        {
            if (this.RemainingAmmo <= 0.0f)
                return;

            // Only one vehicle-layer collider from the 2-unit circle is checked. If that vehicle
            // cannot take a shield, nothing is placed, even if another vehicle nearby could.
            var hit = Physics2D.OverlapCircle(targetPoint, 2.0f, LayerMasks.Vehicle);
            if (hit == null)
                return;

            if (hit.gameObject == null)
                return;
            
            var vehicle = hit.gameObject.GetComponent<Vehicle>();
            if (vehicle == null)
                return;

            if (this.IsSecondaryShield ? !vehicle.CanAddSecondaryShield : !vehicle.CanAddShield)
                return;

            var go = (GameObject)Instantiate(this.ShieldPrefab, vehicle.transform.position, Quaternion.identity);
            // The prefab's own position is added as an offset; a prefab stored at (0, 0.5, 0) ends
            // up half a unit above the vehicle's position.
            go.transform.position += this.ShieldPrefab.transform.position;

            var shield = go.GetComponent<Shield>();

            vehicle.AddShield(shield, this.IsSecondaryShield);
            // Ammo is spent only once a shield has actually been added.
            this.RemainingAmmo -= 1;
            if (this.RemainingAmmo <= 0.0f)
            {
                this.TriggerWeaponEmpty();
                return;
            }
        }

        public override bool CanPurchase()
        {
            foreach (var vehicle in LevelController.CurrentLevel.CurrentVehicles)
            {
                if (this.IsSecondaryShield)
                {
                    if (vehicle.CanAddSecondaryShield)
                        return true;
                }
                else if (vehicle.CanAddShield)
                    return true;
            }

            return false;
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
            // Takes the first vehicle, in CurrentVehicles order, that can take this kind of
            // shield.
            Vehicle targetVehicle = null;
            foreach (var vehicle in LevelController.CurrentLevel.CurrentVehicles)
            {
                if (this.IsSecondaryShield)
                {
                    if (vehicle.CanAddSecondaryShield)
                    {
                        targetVehicle = vehicle;
                        break;
                    }
                }
                else if (vehicle.CanAddShield)
                {
                    targetVehicle = vehicle;
                    break;
                }
            }

            if (targetVehicle == null)
            {
                // With no suitable vehicle, the weapon reports empty without placing anything.
                this.TriggerWeaponEmpty();
                return;
            }

            var go = (GameObject)Instantiate(this.ShieldPrefab, targetVehicle.transform.position, Quaternion.identity);
            go.transform.position += this.ShieldPrefab.transform.position;

            Shield shield = go.GetComponent<Shield>();

            targetVehicle.AddShield(shield, this.IsSecondaryShield);

            // Purchase places exactly one shield and reports empty without touching the ammo
            // count.
            this.TriggerWeaponEmpty();
        }

        public override void OnBecomeInactive()
        {
            base.OnBecomeInactive();
        }
    }
}
