/*
 * Makes a bomb that stuns monsters instead of damaging them. When it explodes, it raises StunCount
 * on every monster in range, gives each one a random 2D rotation, plays the flash effect, and
 * hides its own sprite. It stays alive for StunLength seconds. During that time, monsters spawned
 * through MonsterManager are stunned too. When the time is up, StunDelay removes one stun from
 * every tracked monster that still exists, unsubscribes and destroys the bomb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class LightningBomb : Bomb
    {
        public FullscreenEffect FlashEffect;
        public float StunLength = 2f;

        /// <summary>
        /// Lists every monster given a stun, so the same ones can be released later.
        /// </summary>
        List<Monster> _stunedMonsters;

        protected override void Explode()
        {
            FlashEffect.Play();

            _stunedMonsters = new List<Monster>();
            var collidersInRange = Physics2D.OverlapCircleAll(transform.position.ToV2(), Radius, LayerMasks.Monster);
            foreach (var colliderInRange in collidersInRange)
            {
                var monster = colliderInRange.gameObject.GetComponent<Monster>();
                if (monster)
                {
                    _stunedMonsters.Add(monster);
                    // StunCount is a counter, so stuns from overlapping bombs add up rather than
                    // cancel each other.
                    monster.StunCount++;
                    monster.transform.rotation = QuaterionExtentions.Random2D();
                }
            }

            AudioUtilities.Play(ExplodeSound);
            Instantiate(ExplodePrefab, transform.position, transform.rotation);

            // This subscription is removed in StunDelay.
            MonsterManager.Instance.OnMonsterSpawned += OnMonsterSpawned;
            
            // Hack! Just turn off the sprite renderer
            renderer.enabled = false;
            StartCoroutine(StunDelay());
        }

        /// <summary>
        /// Waits for the same Delay as a plain bomb, but without the light flashing.
        /// </summary>
        protected override IEnumerator DelayedExplosion()
        {
            float time = 0f;
            while (time < Delay)
            {
                time += Time.deltaTime;
                yield return null;
            }
            Explode();
        }

        private IEnumerator StunDelay()
        {
            yield return new WaitForSeconds(StunLength);

            foreach (var monster in _stunedMonsters)
            {
                // Monsters destroyed during the stun compare equal to null in Unity, so they are
                // skipped.
                if (monster != null)
                {
                    monster.StunCount--;
                }
            }

            MonsterManager.Instance.OnMonsterSpawned -= OnMonsterSpawned;
            Destroy(gameObject);
        }

        private void OnMonsterSpawned(Monster monster)
        {
            monster.StunCount++;
            _stunedMonsters.Add(monster);
        }
    }
}
