/*
 * Moves a lightning object from monster to monster, damaging each one and drawing a spark
 * stretched across every hop, until its chains run out or no next monster is found, then destroys
 * itself. Start launches the hop coroutine with an automatically found first target unless
 * AttackTarget has already taken over. AttackTarget stops any running hops and restarts from the
 * given monster. Each hop moves this object onto its target, so the next search is centred on the
 * last monster hit.
 */
using UnityEngine;
using System.Collections;
namespace ColonialDefense
{
    public class ChainLightning : MonoBehaviour
    {
        public AudioClip ChainHitSound;

        /// <summary>
        /// Hops left; set from MaxChains in Awake, lowered after each hop, and not reset by
        /// AttackTarget.
        /// </summary>
        private int _remainingChains;
        private Monster _target;
        private Monster _lastTarget;

        public GameObject SparkPrefab;
        public float ChainDelay = 0.35f;
        public int MaxChains = 5;
        public float Speed = 15f;
        public float MaxChainDistance = 6;
        public float DamageDistance = 0.2f;

        /// <summary>
        /// Cleared by AttackTarget so that a later Start does not begin a second, self-targeted
        /// chain.
        /// </summary>
        private bool _autoFindTarget = true;

        /// <summary>
        /// Length in world units of the spark prefab at scale 1; the hop distance is divided by it
        /// to get the spark's x scale.
        /// </summary>
        public float SparkPrefabLength = 3.4f;
        
        // Use this for initialization
        void Awake()
        {
            this._lastTarget = null;
            _remainingChains = this.MaxChains;
        }

        void Start()
        {
            TrailRenderer trail = GetComponent<TrailRenderer>();
            trail.sortingLayerName = "Game";

            if (this._autoFindTarget)
            {
                this.StartCoroutine(this.NewChainLightning());
            }
        }

        public void AttackTarget(Monster target)
        {
            this._autoFindTarget = false;
            this._target = target;
            // Stops the auto-targeting chain if Start already launched it, so only one chain runs.
            this.StopAllCoroutines();
            this.StartCoroutine(this.NewChainLightning(target));
        }

        private Monster FindNextTarget(Monster lastTarget)
        {
            var enemiesInRangeColliders = Physics2D.OverlapCircleAll(this.transform.position, MaxChainDistance, LayerMasks.Monster);
            if (enemiesInRangeColliders.Length == 0)
                return null;

            var closestDist = float.MaxValue;
            Monster closestMonster = null;
            foreach (var enemycollider in enemiesInRangeColliders)
            {
                var monster = enemycollider.gameObject.GetComponent<Monster>();
                // Only the monster just hit is excluded, so the chain can go A to B and back to A,
                // but never hits the same monster twice in a row.
                if (monster == null || monster == lastTarget || !monster.IsEnemy)
                    continue;

                var newDist = Vector3.Distance(monster.transform.position, this.transform.position);

                if (newDist < closestDist)
                {
                    closestDist = newDist;
                    closestMonster = monster;
                }
            }

            return closestMonster;
        }

        #region Coroutines
        /// <summary>
        /// Each pass checks for a target, draws the spark, jumps, deals 1 damage, waits ChainDelay,
        /// then searches from the new position. With MaxChains 5 and enough enemies in range, that
        /// makes five hits.
        /// </summary>
        private IEnumerator NewChainLightning(Monster initalTarget = null)
        {
            var target = initalTarget;
            if (target == null)
                target = this.FindNextTarget(null);

            while (this._remainingChains > 0)
            {
                if (target == null)
                {
                    Destroy(this.gameObject);
                    yield break;
                }
                var toNext = target.transform.position - this.transform.position;
                // Angle of the hop in degrees; a target straight above gives Atan2(1, 0) = 90, so
                // the spark points up.
                var angle = Mathf.Rad2Deg * Mathf.Atan2(toNext.y, toNext.x);
                var rot = Quaternion.Euler(0f, 0f, angle);
                var spark = Instantiate(this.SparkPrefab, this.transform.position, rot) as GameObject;
                var dist = toNext.magnitude;
                // Example: a 6.8-unit hop with SparkPrefabLength 3.4 gives x scale 2, stretching
                // the spark along the whole hop.
                var scale = dist / this.SparkPrefabLength;
                spark.transform.localScale = new Vector3(scale, 1f, 1f);

                // The position is taken before damage is dealt, so the next search is centred here
                // even if the hit kills the target.
                this.transform.position = target.transform.position;
                target.TakeDamage(1);
                AudioUtilities.Play(this.ChainHitSound, 1.0f);

                yield return new WaitForSeconds(this.ChainDelay);

                target = this.FindNextTarget(target);
                this._remainingChains -= 1;
            }

            // Reached once all chains are used.
            Destroy(this.gameObject);
        } 

        #endregion
    }
}
