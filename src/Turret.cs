/*
 * The base turret. It queues enemy monsters that enter its trigger, optionally stuns them, and
 * shoots one at a time until its kill budget is spent, then destroys its parent object. Start must
 * create the list and budget before KillMonsters starts, because the trigger handler and that
 * coroutine share them. Subclasses override Start and KillMonsters to change this flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ColonialDefense
{
    public class Turret : MonoBehaviour
    {
        public AudioClip ZapSound;

        public int MaxKills = 7;
        public float KillDelay = 1f;

        public GameObject LaserPrefab;
        public Transform Barrel;
        public bool HasStun = true;

        protected List<Monster> _ContainedMonsters;
        protected int _remainingKills;

        protected virtual void Start()
        {
            _ContainedMonsters = new List<Monster>(8);
            _remainingKills = MaxKills;

            StartCoroutine(KillMonsters());
        }

        /// <summary>
        /// Each enemy monster is queued once, and StunCount rises once per queued monster when
        /// HasStun is set. In this class, entries are removed only after the monster is destroyed,
        /// in FindMonsterToZapAndCleanList.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D other)
        {
            Monster monster = other.GetComponent<Monster>();
            if (monster == null || !monster.IsEnemy)
                return;

            if (_ContainedMonsters.Contains(monster))
                return;

            _ContainedMonsters.Add(monster);
            if(HasStun)
                monster.StunCount++;
        }

        protected virtual IEnumerator KillMonsters()
        {
            while (_remainingKills > 0)
            {
                while (_ContainedMonsters.Count == 0)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(KillDelay);

                // The chosen monster stays in the list after being shot. It remains first in line
                // until it is destroyed, so it can be picked again.
                Monster monster = FindMonsterToZapAndCleanList();
                if (monster == null)
                    continue;

                ShootAtMonster(monster);

                // The budget counts shots fired, not confirmed kills.
                _remainingKills--;
                AudioUtilities.Play(ZapSound, 1f);
            }

            // Each monster still alive in the list gives back the one stun count it received on
            // entry.
            if (HasStun)
            {
                foreach (Monster monster in _ContainedMonsters)
                {
                    if (monster != null)
                        monster.StunCount--;
                }
            }
            Destroy(gameObject.transform.parent.gameObject);
        }

        private void ShootAtMonster(Monster target)
        {
            Vector3 start = Barrel.position;
            Vector3 dir = target.transform.position - start;
            // Atan2 turns the direction into a heading in degrees for the laser's rotation. For
            // example, a target straight above gives (0, 1) and 90°.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x);
            Quaternion quat = Quaternion.Euler(0, 0, angle);
            var laserObj = Instantiate(LaserPrefab, start, quat) as GameObject;
            TurretShot shot = laserObj.GetComponent<TurretShot>();
            dir.Normalize();
            shot.Fire(dir);
        }

        /// <summary>
        /// Returns the first non-null entry and removes destroyed entries in front of it, leaving
        /// later entries alone. It returns null, and leaves the list empty, when every entry is
        /// gone.
        /// </summary>
        protected Monster FindMonsterToZapAndCleanList()
        {
            Monster monster = null;
            int index = 0;
            while (index < _ContainedMonsters.Count)
            {
                var currentMonster = _ContainedMonsters[index];

                if (currentMonster == null)
                {
                    _ContainedMonsters.RemoveAt(index);
                    continue;
                }

                monster = currentMonster;
                break;
            }

            return monster;
        }
    }
}
