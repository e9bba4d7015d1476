/*
 * Monster that walks toward the nearest vehicle in bursts and burrows between them.
 * MoveToVehicleUpdate picks a target and then repeats a cycle: walk until the walk animation has
 * looped more than three times, dig in and leave a hole, hide while invulnerable, reappear closer
 * to the target at a random angle, and dig out. Animator callbacks set the flags and the counter
 * that the coroutine polls. Touching the target replaces this cycle with a repeating attack, and
 * Update keeps the animation speed matched to stun and slow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class Digger : Monster
    {
        private const string DIG_IN_NAME = "DigIn";
        private const string DIG_OUT_NAME = "DigOut";
        private bool _digInFinished;
        private bool _digOutFinished;
        private int _walkCycleCount;

        public GameObject HolePrefab;
        public float TimeUnderground = 2.5f;
        public float BurrowJumpAngle = 40f;

        public float BurrowJumpDist = 2f;

        /// <summary>
        /// Lower values are ignored while underground, but increases still apply; each set at or
        /// below zero calls OnDeath.
        /// </summary>
        public override float Health
        {
            get
            {
                return BackingHealth;
            }
            set
            {
                if (IsInvulnerable && value < BackingHealth) return;
                BackingHealth = value;
                if (value <= 0)
                {
                    OnDeath();
                }
            }
        }

        /// <summary>
        /// Only the first contact with the target counts. It clears invulnerability and shows the
        /// sprite in case contact happened while burrowed, then swaps the movement coroutine for
        /// the attack loop.
        /// </summary>
        public override void OnTriggerEnter2D(Collider2D other)
        {
            if (Target == null) return;

            if (other.gameObject == Target.gameObject && !_hasReachedTarget)
            {
                IsInvulnerable = false;
                _sprite.enabled = true;
                _spriteAnimator.PlayAnimation(WALK_NAME);
                _hasReachedTarget = true;
                StopAllCoroutines();
                StartCoroutine(AttackProcedure());
            }
        }

        protected override IEnumerator MoveToVehicleUpdate()
        {
            Vector3 toTarget = Vector3.zero;
            // Waits until a level exists, then takes the closest vehicle as the target and snaps
            // to face it.
            while (Target == null)
            {
                if (LevelController.CurrentLevel == null)
                {
                    yield return null;
                    continue;
                }
                Target = LevelController.CurrentLevel.GetTargetFromPosition(transform.position);
                toTarget = Target.transform.position - transform.position;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(toTarget.y, toTarget.x)));
                toTarget.Normalize();
            }

            // These handlers are added each time this coroutine starts. A finished dig-in or
            // dig-out animation releases the matching wait below, and each loop of the walk
            // animation counts one walk cycle.
            _spriteAnimator.OnAnimationEnd += (anim) =>
            {
                switch (anim)
                {
                    case DIG_IN_NAME:
                        _digInFinished = true;
                        break;
                    case DIG_OUT_NAME:
                        _digOutFinished = true;
                        break;
                }
            };
            _spriteAnimator.OnAnimationLoop += (anim) =>
            {
                if (anim == WALK_NAME)
                {
                    ++_walkCycleCount;
                }
            };

            while (!_hasReachedTarget && !_hasLevelEnded)
            {
                _walkCycleCount = 0;
                _spriteAnimator.PlayAnimation(WALK_NAME);
                // A walk phase ends after the fourth completed walk loop (count above 3), or
                // earlier on reaching the target or at level end. While stunned the monster
                // neither turns nor moves.
                while (!_hasReachedTarget && !_hasLevelEnded && _walkCycleCount <= 3)
                {
                    if (StunCount > 0)
                    {
                        yield return null;
                        continue;
                    }

                    toTarget = (Target.transform.position - transform.position);
                    toTarget.Normalize();
                    // Turn towards target
                    if (Vector3.Dot(toTarget, transform.right) < .995f)
                    {
                        // A dot of at least 0.995 (about 5.7 degrees) counts as facing the target.
                        // Otherwise the monster turns by at most TurnSpeed times the frame time,
                        // and snaps exactly when the remaining angle is smaller than that.
                        float degreesTo = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(toTarget, transform.right));
                        float maxTurn = TurnSpeed * Time.deltaTime;
                        if (degreesTo < maxTurn)
                        {
                            transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(toTarget.y, toTarget.x)));
                        }
                        else
                        {
                            var forward = transform.right;
                            // This is the z part of the cross product of facing and target
                            // direction: a positive value means the target lies counterclockwise,
                            // so its sign picks the turn direction.
                            float turnDirection = forward.x * toTarget.y - forward.y * toTarget.x;
                            turnDirection = Mathf.Sign(turnDirection);
                            transform.rotation *= Quaternion.Euler(0, 0, turnDirection * maxTurn);
                        }
                        // While still turning, the monster moves along its current facing rather
                        // than straight at the target, which gives a curved path.
                        toTarget = transform.right;
                    }
                    float speedMod = SlowCount > 0 ? SlowFactor : 1f;
                    _rigidbody.MovePosition(transform.position + (toTarget * Speed * speedMod) * Time.deltaTime);
                    yield return null;
                }

                _digInFinished = false;
                _spriteAnimator.PlayAnimation(DIG_IN_NAME);
                Instantiate(HolePrefab, transform.position, Quaternion.identity);

                while (!_digInFinished)
                {
                    yield return null;
                }

                // Hidden and immune to damage for the whole underground phase.
                IsInvulnerable = true;
                _sprite.enabled = false;

                // The new spot lies on the line from the target through the current position,
                // rotated by a random angle within plus or minus BurrowJumpAngle and moved
                // BurrowJumpDist closer. For example, 10 units away with a jump of 2 puts it 8
                // units from the target.
                float distToTarget = Vector3.Distance(Target.transform.position, transform.position);
                Vector3 targetToMe = transform.position - Target.transform.position;
                float targetToMeAngle = Mathf.Atan2(targetToMe.y, targetToMe.x);
                targetToMeAngle += Mathf.Deg2Rad * Random.Range(-BurrowJumpAngle, BurrowJumpAngle);
                Vector3 newDir = new Vector3(Mathf.Cos(targetToMeAngle), Mathf.Sin(targetToMeAngle), 0);

                float newDist = distToTarget - BurrowJumpDist;
                Vector3 newPos = Target.transform.position + newDir * newDist;

                // Pushes the spot outward in 0.5 steps until a circle of the monster's Radius
                // overlaps no vehicle collider, so it does not surface overlapping a vehicle.
                bool mightBeInCar = true;
                while (mightBeInCar)
                {
                    var hits = Physics2D.OverlapCircleAll(newPos, Radius, LayerMasks.Vehicle);
                    if (hits.Length == 0)
                    {
                        mightBeInCar = false;
                        break;
                    }

                    newDist += .5f;
                    newPos = Target.transform.position + newDir * newDist;
                }

                transform.position = newPos;
                // Stays hidden for TimeUnderground seconds before surfacing with a second hole.
                yield return new WaitForSeconds(TimeUnderground);
                _sprite.enabled = true;
                IsInvulnerable = false;

                _digOutFinished = false;
                Instantiate(HolePrefab, transform.position, Quaternion.identity);
                _spriteAnimator.PlayAnimation(DIG_OUT_NAME);

                while (!_digOutFinished)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// While invulnerable, stun and slow do not affect the animation. Otherwise a stun freezes
        /// it and a slow scales it by SlowFactor.
        /// </summary>
        protected override void Update()
        {
            if (!_hasLevelEnded)
            {
                if (IsInvulnerable)
                {
                    _spriteAnimator.PlaybackRate = 1f;
                }
                else
                {
                    if (StunCount > 0)
                    {
                        _spriteAnimator.PlaybackRate = 0;
                    }
                    else
                    {
                        _spriteAnimator.PlaybackRate = SlowCount > 0 ? SlowFactor : 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the attack sound, damages the target after 1.75 seconds, then starts itself again,
        /// so attacks repeat until the coroutines are stopped.
        /// </summary>
        protected override IEnumerator AttackProcedure()
        {
            AudioUtilities.Play(AttackSound, 1f);
            yield return new WaitForSeconds(1.75f);
            Target.OnTakeDamage(this);
            StartCoroutine(AttackProcedure());
        }
    }
}
