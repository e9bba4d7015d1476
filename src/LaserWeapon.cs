/*
 * A swipe-driven laser. Firing spawns a trail at the touch point and fades the sound in. Each
 * swipe step moves the trail, leaves a scorch mark every MinScorchDistance, spends ammo equal to
 * the distance swiped, and damages monsters the step's segment crosses. Two monster lists, swapped
 * after every step, stop a monster that stays under the beam from taking damage on every step.
 * Running out of ammo or ending the swipe fades the sound out; the trail is removed shortly after
 * the swipe ends or the weapon becomes inactive.
 */
namespace ColonialDefense
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class LaserWeapon : SpecialWeaponBase
    {
        public GameObject LaserTrailPrefab;
        public GameObject LaserScorch;
        /// <summary>
        /// Distance the swipe must move from the last scorch mark before a new one is placed.
        /// </summary>
        public float MinScorchDistance = 1.0f;

        public bool HasSound = true;
        public AudioClip LaserSound;
        private bool _isActive;
        private AudioSource _laserSource;
        /// <summary>
        /// Trail for the swipe in progress: created by FireWeapon, moved by OnSwipe, released by
        /// OnSwipeFinished.
        /// </summary>
        protected GameObject CurrentLaserTrail;
        /// <summary>
        /// Current volume from 0 to 1, shared by both fade coroutines, so a fade out continues from
        /// wherever a fade in stopped.
        /// </summary>
        protected float LaserSoundFade;
        /// <summary>
        /// Monsters hit on the previous swipe step; any monster in this list is not damaged again
        /// on the current step.
        /// </summary>
        protected List<Monster> HitLastFrame;
        protected List<Monster> HitThisFrame;
        protected bool HasFired;
        /// <summary>
        /// Position of the last scorch mark; it is set to the far-off point (1000, 1000) between
        /// swipes.
        /// </summary>
        protected Vector2 LastScorchPoint;

        // Use this for initialization
        private void Start()
        {
            this.HitLastFrame = new List<Monster>();
            this.HitThisFrame = new List<Monster>();
            this.LastScorchPoint = new Vector2(1000, 1000);
            this._laserSource = this.GetComponent<AudioSource>();
        }

        protected virtual void Update()
        {
        }

        public override void FireWeapon(Vector2 targetPoint)
        {
            this.CurrentLaserTrail = (GameObject)Instantiate(this.LaserTrailPrefab, targetPoint.ToV3(), Quaternion.identity);
            this.LastScorchPoint = targetPoint;

            if (this.HasSound)
            {
                // Stops a fade out that may still be running, so only one coroutine changes the
                // volume.
                this.StopAllCoroutines();
                this.StartCoroutine(this.FadeLaserIn());
            }
        }

        public override void OnSwipe(SwipePoint start, SwipePoint finish)
        {
            float distFromLastScorch = Vector2.Distance(finish.Point, this.LastScorchPoint);
            
            // Example: with MinScorchDistance 1, a step ending 1.2 units from the last scorch
            // places a mark and moves the reference there; one ending 0.8 away places none.
            if (distFromLastScorch > this.MinScorchDistance)
            {
                this.LastScorchPoint = finish.Point;
                Instantiate(this.LaserScorch, this.LastScorchPoint.ToV3(), Quaternion.identity);
            }

            float dist = Vector2.Distance(start.Point, finish.Point);
            // Ammo is measured in swipe length: a 0.5-unit step costs 0.5 ammo.
            this.RemainingAmmo -= dist;

            this.CurrentLaserTrail.transform.position = finish.Point;
            
            this.HasFired = true;

            RaycastHit2D[] hits = Physics2D.LinecastAll(start.Point, finish.Point, LayerMasks.Monster);

            foreach (RaycastHit2D hit in hits)
            {
                var monster = hit.transform.GetComponent<Monster>();
                if (monster == null)
                    continue;

                // Added before the check, so a monster still under the beam stays listed and keeps
                // being skipped on the next step.
                this.HitThisFrame.Add(monster);

                // A monster hit on the previous step takes no damage now, so contact lasting
                // several steps deals damage only on the first of them.
                if (this.HitLastFrame.Contains(monster))
                    continue;

                monster.TakeDamage(1);
            }

            // Clears the old list and swaps the two, so this step's hits become the previous
            // step's and the emptied list is reused next time.
            this.HitLastFrame.Clear();
            var swap = this.HitLastFrame; 
            this.HitLastFrame = this.HitThisFrame;
            this.HitThisFrame = swap;

            // The check comes after damage, so the step that uses up the ammo still hurts
            // everything it crossed.
            if (this.RemainingAmmo <= 0.0f)
            {
                this._isActive = false;

                if (this.HasSound)
                {
                    this.StopAllCoroutines();
                    this.StartCoroutine(this.FadeLaserOut());
                }

                this.TriggerWeaponEmpty();
            }
        }

        public override void OnSwipeFinished(InputSwipe swipe)
        {
            // The trail lingers for 0.25 seconds, but the reference is dropped at once.
            Destroy(this.CurrentLaserTrail, 0.25f);
            this.CurrentLaserTrail = null;

            this.LastScorchPoint = new Vector2(1000, 1000);

            if (this.HasSound)
            {
                this.StopAllCoroutines();
                this.StartCoroutine(this.FadeLaserOut());
            }
        }

        public override void OnBecomeActive()
        {
            base.OnBecomeActive();
            this._isActive = true;
        }

        /// <summary>
        /// Overrides without calling the base version, so the base handling does not run for this
        /// weapon.
        /// </summary>
        public override void OnWeaponFinished()
        {
        }

        public override void OnPurchase()
        {
            // Resets HasFired before the base purchase handling runs.
            this.HasFired = false;
            base.OnPurchase();
        }

        public override void OnBecomeInactive()
        {
            if (this.CurrentLaserTrail != null)
                Destroy(this.CurrentLaserTrail.gameObject, 2.5f);

            base.OnBecomeInactive();
            this._isActive = false;
        }

        #region Coroutines

        /// <summary>
        /// Does nothing while sound effects are off. Otherwise it starts the source if needed and
        /// raises the volume by 16 per second, so from silence it reaches full volume in about 1/16
        /// second, then sets it to exactly 1.
        /// </summary>
        private IEnumerator FadeLaserIn()
        {
            if (!AppSettings.Instance.PlaySoundFx)
                yield break;
            
            if (!this._laserSource.isPlaying)
                this._laserSource.Play();
            while (this.LaserSoundFade < 1.0f)
            {
                this.LaserSoundFade += (Time.deltaTime * 16.0f);
                this._laserSource.volume = this.LaserSoundFade;
                yield return null;
            }

            this.LaserSoundFade = 1.0f;
            this._laserSource.volume = this.LaserSoundFade;
        }

        /// <summary>
        /// Lowers the volume by 1 per second from its current level, taking about one second from
        /// full volume, then sets it to 0 and stops the source.
        /// </summary>
        private IEnumerator FadeLaserOut()
        {
            while (this.LaserSoundFade > 0.0f)
            {
                this.LaserSoundFade -= (Time.deltaTime * 1.0f);
                this._laserSource.volume = this.LaserSoundFade;
                yield return null;
            }

            this.LaserSoundFade = 0;
            this._laserSource.volume = this.LaserSoundFade;

            this._laserSource.Stop();
        }
        #endregion
    }
}
