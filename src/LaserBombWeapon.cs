/*
 * A laser variant that drops bombs along a swipe instead of scorching and line-casting. Firing
 * spawns the trail and a bomb at the touch point. Each swipe step drops another bomb once the
 * finger is more than BombSeperation from the last one, and each bomb costs one ammo.
 */
namespace ColonialDefense
{
    using System;
    using UnityEngine;

    public class LaserBombWeapon : LaserWeapon, IWeaponCombo
    {

        public GameObject BombPrefab;
        /// <summary>
        /// Minimum distance from the last bomb before a swipe drops another; LastScorchPoint holds
        /// that last bomb position.
        /// </summary>
        public float BombSeperation = 5.5f;
        public int MaxBombs = 5;
        private System.Type[] _comboTypes;
        #region Properties

        public Type[] ComboParts
        {
            get
            {
                if (this._comboTypes == null)
                {
                    this._comboTypes = new System.Type[] { typeof(LaserWeapon), typeof(BombWeapon) };
                }
                return this._comboTypes;
            }
        }
        #endregion

        private Vector3 _lastBomb;

        #region Lifecycle

        protected override void Update()
        {
        }

        #endregion

        #region Methods

        public override void FireWeapon(Vector2 targetPoint)
        {
            this.CurrentLaserTrail = (GameObject)Instantiate(this.LaserTrailPrefab, targetPoint.ToV3(), Quaternion.identity);
            this.DropBomb(targetPoint);
        }

        public override void OnSwipe(SwipePoint start, SwipePoint finish)
        {
            // Example: with the default 5.5, a step ending 6 units from the last bomb drops one,
            // while a step ending 5 units away does not.
            if (Vector2.Distance(finish.Point, this.LastScorchPoint) > this.BombSeperation)
            {
                this.DropBomb(finish.Point);
            }

            // CurrentLaserTrail is created in FireWeapon, so swipe steps rely on a fire call
            // having come first.
            this.CurrentLaserTrail.transform.position = finish.Point;
        }

        /// <summary>
        /// Records the point as the new spacing reference, spawns a bomb and spends one ammo. When
        /// ammo reaches zero, it reports the weapon empty.
        /// </summary>
        private void DropBomb(Vector2 point)
        {
            this.LastScorchPoint = point;
            Instantiate(this.BombPrefab, point.ToV3(), Quaternion.identity);
            this.RemainingAmmo -= 1;
            if (this.RemainingAmmo <= 0.0f)
            {
                this.TriggerWeaponEmpty();
            }
        }

        #endregion
    }
}
