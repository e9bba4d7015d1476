/*
 * A tap weapon that spawns a lightning prefab at the target point for one ammo per shot. It
 * refuses to fire once ammo is at or below zero, and reports the weapon empty on the shot that
 * uses the last ammo. Its lifecycle overrides only call the base versions.
 */
namespace ColonialDefense
{
    using UnityEngine;    

    public class LightningWeapon : SpecialWeaponBase
    {
        public GameObject LightningPrefab;
        
        #region Properties
        #endregion


        #region Lifecycle

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        #endregion

        #region Methods

        public override void FireWeapon(Vector2 targetPoint)
        {
            // This guard keeps an emptied weapon from spawning more lightning.
            if (this.RemainingAmmo <= 0.0f)
                return;

            Instantiate(this.LightningPrefab, targetPoint.ToV3(), Quaternion.identity);
            this.RemainingAmmo -= 1;

            // Example: with 1 ammo left, a shot spawns lightning, leaves 0 and reports the weapon
            // empty.
            if (this.RemainingAmmo <= 0.0f)
            {
                this.TriggerWeaponEmpty();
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
        #endregion

    }
}
