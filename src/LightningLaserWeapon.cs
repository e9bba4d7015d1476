/*
 * A laser variant whose swipe launches a lightning prefab at a newly hit monster instead of
 * leaving scorch marks, at most once per LightningCooldown seconds. Otherwise its swipe step
 * follows the base laser's: it moves the trail, spends ammo equal to the swipe distance, and uses
 * the swapped hit lists so that a monster is damaged only when it first comes under the beam.
 */
namespace ColonialDefense
{
    using System;
    using System.Collections;
    using UnityEngine;
    
    public class LightningLaserWeapon : LaserWeapon, IWeaponCombo
    {
        #region Fields

        public GameObject LightningPrefab;

        /// <summary>
        /// Seconds after a launch before another lightning can be launched.
        /// </summary>
        public float LightningCooldown = 1.0f;

        private Type[] _comboTypes;

        /// <summary>
        /// False from a launch until the cooldown coroutine ends; TryFireLightning checks it.
        /// </summary>
        private bool _canFireLightning = true;

        #endregion
        #region Properties

        public Type[] ComboParts
        {
            get
            {
                if (this._comboTypes == null)
                {
                    this._comboTypes = new Type[] {typeof (LaserWeapon), typeof (LightningWeapon)};
                }
                return this._comboTypes;
            }
        }
        #endregion


        public override void OnSwipe(SwipePoint start, SwipePoint finish)
        {
            this.CurrentLaserTrail.transform.position = finish.Point;

            float dist = Vector2.Distance(start.Point, finish.Point);
            this.RemainingAmmo -= dist;
            this.HasFired = true;

            RaycastHit2D[] hits = Physics2D.LinecastAll(start.Point, finish.Point, LayerMasks.Monster);

            foreach (RaycastHit2D hit in hits)
            {
                var monster = hit.transform.GetComponent<Monster>();
                if (monster == null)
                    continue;

                this.HitThisFrame.Add(monster);

                if (this.HitLastFrame.Contains(monster))
                    continue;

                monster.TakeDamage(1);
                // Only first-contact hits try to launch; when one step has several new hits, only
                // the first launches, because the flag drops at once.
                this.TryFireLightning(monster.transform.position);
            }

            this.HitLastFrame.Clear();
            var swap = this.HitLastFrame;
            this.HitLastFrame = this.HitThisFrame;
            this.HitThisFrame = swap;

            // When ammo runs out, this override only reports the weapon empty.
            if (this.RemainingAmmo <= 0.0f)
            {
                this.TriggerWeaponEmpty();
            }
        }

        /// <summary>
        /// Example: with a cooldown of 1, hits at 0.0 s and 0.4 s launch lightning once; a hit at
        /// 1.1 s launches again.
        /// </summary>
        private void TryFireLightning(Vector3 point)
        {
            if (!this._canFireLightning)
                return;

            this._canFireLightning = false;
            Instantiate(this.LightningPrefab, point, Quaternion.identity);
            this.StartCoroutine(this.LightningCooldownProcedure());
        }

        private IEnumerator LightningCooldownProcedure()
        {
            yield return new WaitForSeconds(this.LightningCooldown);
            this._canFireLightning = true;
        }
    }
}
