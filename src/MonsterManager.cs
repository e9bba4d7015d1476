/*
 * Tracks each monster spawned through it and raises events on spawn, on death and when none
 * remain. SpawnMonster instantiates a prefab and registers its Monster component. Both notify
 * methods remove a monster, but only NotifyMonsterDeath raises OnMonsterDeath and counts the kill.
 * It also hands out infection targets: GetInfectionTarget picks the best-scoring eligible enemy
 * and reserves it until ReleaseInfectionTarget is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class MonsterManager : MonoBehaviour
    {
        private List<Monster> _livingMonsters;
        private List<Monster> _currentInfectionTargets;
        private static MonsterManager _instance;

        #region Events

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check, unlike the other
        /// two events.
        /// </summary>
        public event Action<Monster> OnMonsterDeath = (Monster m) => { };
        public event Action OnAllMonstersDead;
        public event Action<Monster> OnMonsterSpawned;

        #endregion

        public int MonstersKilled { get; private set; }
        public int LivingMonsterCount { get { return _livingMonsters.Count; } }

        /// <summary>
        /// The lists are created in the constructor, so they exist before Awake or any spawn call.
        /// </summary>
        private MonsterManager()
        {
            _currentInfectionTargets = new List<Monster>();
            _livingMonsters = new List<Monster>();
        }

        void Awake()
        {
            _instance = this;
        }

        public IEnumerable<Monster> LivingMonsters { get { return _livingMonsters; } }

        public void SpawnMonster(GameObject prefab, Vector3 position)
        {
            var clone = Instantiate(prefab, position, Quaternion.identity) as GameObject;
            var monster = clone.GetComponent<Monster>();
            // A prefab without a Monster component is still instantiated but never registered.
            if (!monster)
            {
                Debug.LogError(string.Format("Attempted to spawn monster prefab without monster componnent:{0}", prefab.name));
                return;
            }
            _livingMonsters.Add(monster);
            if (OnMonsterSpawned != null)
            {
                OnMonsterSpawned(monster);
            }
        }

        public void NotifyMonsterDeath(Monster monster)
        {
            // Remove returns false for a monster that is not listed, so repeated notices for the
            // same monster do nothing and a kill is counted once.
            if (_livingMonsters.Remove(monster))
            {
                OnMonsterDeath(monster);
                ++MonstersKilled;
                if (_livingMonsters.Count == 0 && OnAllMonstersDead != null)
                {
                    OnAllMonstersDead();
                }
            }
        }

        /// <summary>
        /// Unlike NotifyMonsterDeath, this raises OnAllMonstersDead whenever the list is empty
        /// afterwards, even if the monster was not in it.
        /// </summary>
        public void NotifyMonsterDeathWithoutEvent(Monster monster)
        {
            _livingMonsters.Remove(monster);
            if (_livingMonsters.Count == 0 && OnAllMonstersDead != null)
            {
                OnAllMonstersDead();
            }
        }

        /// <summary>
        /// Tells each living monster that the level ended, then forgets them all without raising
        /// death events.
        /// </summary>
        public void OnGameEnd()
        {
            foreach (var monster in _livingMonsters)
            {
                monster.OnLevelEnd();
            }
            _livingMonsters.Clear();
        }

        public Monster GetInfectionTarget(Vector3 closestTo)
        {
            Monster closest = null;
            float bestScore = float.MaxValue;
            foreach (var monster in this.LivingMonsters)
            {
                // Skips infected and non-enemy monsters, monsters whose exact type is Wisp, Digger
                // or Leaper, and monsters already reserved by an earlier call.
                if (monster.IsInfected || monster == null || !monster.IsEnemy) continue;
                var type = monster.GetType();
                if (type == typeof(Wisp) || type == typeof(Digger) || type == typeof(Leaper))
                {
                    continue;
                }

                if (_currentInfectionTargets.Contains(monster)) continue;

                float dist = Vector3.Distance(closestTo, monster.transform.position);
                Vector3 right = monster.transform.right;
                Vector3 toMe = (monster.transform.position - closestTo).normalized;
                float dot = Vector3.Dot(right, toMe);
                // The facing dot runs from -1 (facing the point) to 1, so dotScale runs from 1 up to
                // 3. Example: at a distance of 4 the score is 4 at dot -1 and 8 at dot 1. The score
                // is stored as the best value.
                float dotScale = 3f - ((-dot) + 1);
                float score = ((dist) + dist * dotScale) * .5f;
                if (score < bestScore)
                {
                    bestScore = score;
                    closest = monster;
                }
            }

            // The chosen monster stays reserved, so later calls skip it until
            // ReleaseInfectionTarget; when there is no candidate, the method returns null and
            // reserves nothing.
            if (closest != null)
            {
                _currentInfectionTargets.Add(closest);
                return closest;
            }
            else
            {
                return null;
            }            
        }

        public void ReleaseInfectionTarget(Monster target)
        {
            _currentInfectionTargets.Remove(target);
        }

        public static MonsterManager Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
