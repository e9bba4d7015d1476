/*
 * Makes a bomb that slows monsters instead of damaging them. When it explodes, it raises SlowCount
 * on each monster within Radius and remembers them. It then hides its sprite. After SlowLength
 * seconds it removes one slow from each remembered monster that still exists and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class PoisonBomb : Bomb
    {
        public float SlowLength = 2f;

        List<Monster> _slowedMonsters;

        protected override void Explode()
        {
            _slowedMonsters = new List<Monster>();
            var collidersInRange = Physics2D.OverlapCircleAll(transform.position.ToV2(), Radius, LayerMasks.Monster);
            foreach (var colliderInRange in collidersInRange)
            {
                var monster = colliderInRange.gameObject.GetComponent<Monster>();
                if (monster)
                {
                    _slowedMonsters.Add(monster);
                    // SlowCount is a counter, so slows from several bombs add up, and each one is
                    // removed separately.
                    monster.SlowCount++;
                }
            }

            AudioUtilities.Play(ExplodeSound);
            Instantiate(ExplodePrefab, transform.position, transform.rotation);
            
            // Hack! Just turn off the sprite renderer
            renderer.enabled = false;
            
            // The hidden bomb lives on until StunDelay releases the slow and destroys it.
            StartCoroutine(StunDelay());
        }

        private IEnumerator StunDelay()
        {
            yield return new WaitForSeconds(SlowLength);

            foreach (var monster in _slowedMonsters)
            {
                // Destroyed monsters compare equal to null in Unity and are skipped.
                if (monster != null)
                {
                    monster.SlowCount--;
                }
            }

            MonsterManager.Instance.OnMonsterSpawned -= OnMonsterSpawned;
            Destroy(gameObject);
        }

        private void OnMonsterSpawned(Monster monster)
        {
        }
    }
}
