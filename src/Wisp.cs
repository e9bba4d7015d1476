/*
 * A Monster that drifts toward its vehicle: an anchor point slides along the line to the target
 * while the wisp chases random points around it. It ignores taps and skips the base Update. On
 * touching the vehicle it deals one hit and removes itself without points. Every death sets off an
 * explosion that damages nearby monsters of the listed types.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ColonialDefense
{
    public class Wisp : Monster
    {
        const float TWO_PI = Mathf.PI*2.0f;
        
        public float WispSwipeRadius = 0.85f;
        public float WavePeriod = 20.0f;
        public float WaveDisplacement = 3.0f;
        public float WanderRadius = 5.0f;
        public float StraightLineSpeed = 0.5f;

        public AudioClip DeathSound;
        
        float _thetaX;
        float _thetaY;
        float _waveRadiansPerSecondX;
        float _waveRadiansPerSecondY;
        Vector3 _straightLinePosition;
        Vector3 _moveDir;
        float _turn;
        private bool _startedOutside;
        bool _hasEntered;
        
        public float WispExplodeRadius = 2.5f;
        public float WispExplodeDamage = 1f;
        /// <summary>
        /// Matched by exact runtime type, so a type derived from one of these is not hit.
        /// </summary>
        static readonly System.Type[] WispExplosionTargets = new[] {typeof(Snake), typeof(Roach), typeof(Digger), typeof(Leaper)};
        /// <summary>
        /// The anchor must be set before base.Start, which starts the movement coroutine that reads
        /// it.
        /// </summary>
        protected override void Start()
        {
            _thetaX = 0;
            _thetaY = 0;
            // E.g. WavePeriod 20 gives 2π/20 ≈ 0.314 radians per second, scaled randomly by 0.75
            // to 1.25 for X and by 0.4 to 0.9 for Y.
            _waveRadiansPerSecondX = (1/WavePeriod)*TWO_PI*Random.Range(0.75f, 1.25f);
            _waveRadiansPerSecondY = (1/WavePeriod)*TWO_PI*Random.Range(0.4f, 0.9f);
            _straightLinePosition = transform.position;
            base.Start();
        }

        public override void OnTap()
        {
        }
 
        protected override void OnDeath(bool awardPoints = true)
        {
            AudioUtilities.Play(DeathSound);
            // Collects colliders on the monster layer within WispExplodeRadius; the wisp itself is
            // skipped below.
            var overlaps = Physics2D.OverlapCircleAll(transform.position.ToV2(), WispExplodeRadius, LayerMasks.Monster);

            foreach (var col in overlaps)
            {
               var m = col.gameObject.GetComponent<Monster>();
                if (m)
                {
                    if(m == this) continue;
                    var t = m.GetType();
                    if (WispExplosionTargets.Contains(t))
                    {
                        m.TakeDamage(WispExplodeDamage);
                    }
                }   
            }

            base.OnDeath(awardPoints);
        }

        /// <summary>
        /// True when a swipe point lies closer to the wisp's centre than WispSwipeRadius.
        /// </summary>
        bool IsPointInsideWisp(SwipePoint point)
        {
            var p = transform.position.ToV2();
            return Vector2.Distance(p, point.Point) < WispSwipeRadius;
        }
        protected override void Update () 
        {
        }
        /// <summary>
        /// Once a target is picked, each unstunned frame moves the anchor toward it at
        /// StraightLineSpeed and steers the wisp toward a wander point around the anchor.
        /// </summary>
        protected override IEnumerator MoveToVehicleUpdate()
        {
            var toTarget = Vector3.zero;
            while (Target == null)
            {
                if (LevelController.CurrentLevel == null)
                {
                    yield return null;
                    continue;
                }
                Target = LevelController.CurrentLevel.GetTargetFromPosition(transform.position);
                toTarget = Target.transform.position - transform.position;
                toTarget.Normalize();
            }
            var waveDirection = Vector3.Cross(toTarget, new Vector3(0, 0, 1));
            var wanderPos = GetNewWanderPos(_straightLinePosition);
            _turn = 0;
            while (!_hasReachedTarget && !_hasLevelEnded)
            {
                if (StunCount > 0)
                {
                    yield return null;
                    continue;
                }
                // Speed grows by 0.35 per second for the whole approach, so a wisp speeds up the
                // longer it travels.
                Speed += Time.deltaTime*0.35f;
                var speedMod = SlowCount > 0 ? 0.5f : 1.0f;
                _straightLinePosition += toTarget*StraightLineSpeed*speedMod*Time.deltaTime;
                var move = Time.deltaTime*Speed*speedMod;
                var dist = Vector3.Distance(transform.position, wanderPos);
                // A new wander point is picked once within two frames of travel, and the steering
                // blend restarts.
                if (dist < move * 2) //return if overshoot
                {
                    wanderPos = GetNewWanderPos(_straightLinePosition);
                    _turn = 0;
                }
                var toWander = wanderPos - transform.position;
                toWander.Normalize();
                _turn += Time.deltaTime*0.6f;
                // _turn climbs 0.6 per second and Lerp clamps it to 1, so after about 1.7 seconds
                // the wisp heads straight at the wander point.
                _moveDir = Vector3.Lerp(_moveDir, toWander, _turn);
                _rigidbody.MovePosition(transform.position + _moveDir*move);
                yield return null;
            }
        }

        /// <summary>
        /// A random point within WanderRadius of the anchor on the XY plane.
        /// </summary>
        Vector3 GetNewWanderPos(Vector3 straightPos)
        {
            return straightPos + (Random.insideUnitCircle*WanderRadius).ToV3();
        }
        /// <summary>
        /// One hit on the vehicle, then death without points; the explosion in OnDeath still goes
        /// off.
        /// </summary>
        protected override IEnumerator AttackProcedure()
        {
            Target.OnTakeDamage(this);
            OnDeath(false);
            yield return null;
        }
    }
}
