/*
 * Handles a bomb that damages every monster near it after a countdown. A timed bomb starts its
 * countdown as soon as it exists. A landmine waits until an enemy Monster enters its trigger and
 * then starts the same countdown. While the countdown runs, the light sprite flashes. At zero,
 * Explode damages nearby monsters, plays the sounds, spawns the explosion effect and destroys the
 * bomb.
 */
using System.Collections;
using UnityEngine;

namespace ColonialDefense
{
    public class Bomb : MonoBehaviour
    {
        public float Radius = 4f;
        public float Damage = 2f;
        public float Delay;

        public AudioClip ExplodeSound;
        public AudioClip LayeredExplodeSound;
        public GameObject ExplodePrefab;

        public Sprite BombLightOff;
        public Sprite BombLightOn;
        public AnimationCurve BombFlashAnimation;

        protected SpriteRenderer Sprite;

        public bool IsLandmine;
        /// <summary>
        /// Set when an enemy first touches a landmine, so that later contacts don't start a second
        /// countdown.
        /// </summary>
        private bool _isArmed = false;

        void Start()
        {
            Sprite = GetComponent<SpriteRenderer>();
            
            // If this is a landmine, don't start the wait
            if(!IsLandmine)
                StartCoroutine(DelayedExplosion());
        }

        /// <summary>
        /// Only landmines react to contact, and only to colliders whose object has a Monster
        /// component with IsEnemy set.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D other)
        {
            if(!IsLandmine)
                return;
            if(_isArmed)
                return;

            var monster = other.gameObject.GetComponent<Monster>();
            if(monster == null)
                return;
            else
            {
                if(monster.IsEnemy)
                {
                    _isArmed = true;
                    StartCoroutine(DelayedExplosion());
                }
            }
        }

        /// <summary>
        /// Finds colliders on the Monster layer within Radius of the bomb and gives Damage to each
        /// one that has a Monster component. Subclasses override this to stun or slow monsters
        /// instead.
        /// </summary>
        protected virtual void Explode()
        {
            var collidersInRange = Physics2D.OverlapCircleAll(base.transform.position.ToV2(), Radius, LayerMasks.Monster);
            foreach (var colliderInRange in collidersInRange)
            {
                var monster = colliderInRange.gameObject.GetComponent<Monster>();
                if (monster)
                {
                    monster.TakeDamage(Damage);
                }
            }

            AudioUtilities.Play(ExplodeSound);
            AudioUtilities.Play(LayeredExplodeSound);
            Instantiate(ExplodePrefab, transform.position, transform.rotation);
            Destroy(gameObject);
        }

        /// <summary>
        /// With Delay at 0 the loop is skipped and Explode runs straight away, inside the
        /// StartCoroutine call.
        /// </summary>
        protected virtual IEnumerator DelayedExplosion()
        {
            float time = 0f;
            while (time < Delay)
            {
                time += Time.deltaTime;
                var flash = BombFlashAnimation.Evaluate(time);
                // BombFlashAnimation is sampled at the elapsed time, and values above 0.5 show the
                // lit sprite. For example, a curve that alternates 0 and 1 every 0.2 s blinks the
                // light five times a second.
                Sprite.sprite = flash > 0.5f ? BombLightOn : BombLightOff;
                yield return null;
            }
            Explode();
        }
    }
}
