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
                    monster.SlowCount++;
                }
            }

            AudioUtilities.Play(ExplodeSound);
            // The explosion prefab is placed at the world origin, not at the bomb's position.
            Instantiate(ExplodePrefab, Vector3.zero, transform.rotation);
            
            // Hack! Just turn off the sprite renderer
            renderer.enabled = false;
            
            // The bomb is destroyed at once, so StunDelay never runs here.
            Destroy(gameObject);
        }

        private IEnumerator StunDelay()
        {
            yield return new WaitForSeconds(SlowLength);

            foreach (var monster in _slowedMonsters)
            {
                if (monster != null)
                {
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
