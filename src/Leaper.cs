/*
 * Monster that walks toward the nearest vehicle until it is within InitalJumpDistance, then closes
 * the gap in two leaps and attacks. The first leap lands halfway to the target and the second
 * lands on the target's position. Each leap plays charge, jump, three fly cycles and a landing,
 * and an animation-end callback sets the flag the coroutine polls. The monster is invulnerable
 * while airborne, and first contact with the target ends movement and starts the attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class Leaper : Monster
    {
        protected const string JUMP_CHARGE_NAME = "Charging";
        protected const string JUMP_NAME = "Jumping";
        protected const string FLY_NAME = "Flying";
        protected const string LAND_NAME = "Landing";
        protected const string BITE_NAME = "Attack";
        public AnimationCurve JumpScaleCurve;
        public float InitalJumpDistance = 20f;
        public float JumpWindup = 1.5f;
        public float JumpTime = 1f;
        private bool _animFinished;

        /// <summary>
        /// Lower values are ignored while airborne, but increases still apply; each set at or below
        /// zero calls OnDeath.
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
        /// During a leap the animation runs at normal speed; otherwise a stun stops it and a slow
        /// scales it by SlowFactor.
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
        /// First contact ends the leap sequence even in mid-air, clearing invulnerability before
        /// the attack starts.
        /// </summary>
        public override void OnTriggerEnter2D(Collider2D other)
        {
            if (Target == null) return;
            if (other.gameObject == Target.gameObject && !_hasReachedTarget)
            {
                IsInvulnerable = false;
                _hasReachedTarget = true;
                StopAllCoroutines();
                StartCoroutine(AttackProcedure());
            }
        }

        protected override IEnumerator MoveToVehicleUpdate()
        {
            Vector3 toTarget = Vector3.zero;
            // Used only if Target is already set when the coroutine starts; finding a target below
            // overwrites it with the real distance.
            float dist = 200f;
            // Any animation ending sets the flag, so each wait below resumes when the animation
            // just started finishes.
            _spriteAnimator.OnAnimationEnd += (anim) =>
            {
                _animFinished = true;
            };

            while (Target == null)
            {
                if (LevelController.CurrentLevel == null)
                {
                    yield return null;
                    continue;
                }
                Target = LevelController.CurrentLevel.GetTargetFromPosition(transform.position);
                toTarget = Target.transform.position - transform.position;
                dist = toTarget.magnitude;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(toTarget.y, toTarget.x)));
                toTarget.Normalize();
            }

            // Walking stops within InitalJumpDistance of the target, on contact, or at level end.
            // Turning snaps when within 0.995 dot or the per-frame limit, and otherwise steps
            // toward the side given by the cross product.
            while (!_hasReachedTarget && !_hasLevelEnded && dist > InitalJumpDistance)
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
                    float degreesTo = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(toTarget, transform.right));
                    float maxTurn = TurnSpeed * Time.deltaTime;
                    if (degreesTo < maxTurn)
                    {
                        transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(toTarget.y, toTarget.x)));
                    }
                    else
                    {
                        var forward = transform.right;
                        float turnDirection = forward.x * toTarget.y - forward.y * toTarget.x;
                        turnDirection = Mathf.Sign(turnDirection);
                        transform.rotation *= Quaternion.Euler(0, 0, turnDirection * maxTurn);
                    }
                    toTarget = transform.right;
                }
                float speedMod = SlowCount > 0 ? SlowFactor : 1f;
                _rigidbody.MovePosition(transform.position + (toTarget * Speed * speedMod) * Time.deltaTime);
                dist = Vector3.Distance(transform.position, Target.transform.position);
                yield return null;
            }
            int jumpCount = 0;
            while (jumpCount < 2)
            {
                _animFinished = false;
                _spriteAnimator.PlayAnimation(JUMP_CHARGE_NAME);
                while (!_animFinished) yield return null;

                _animFinished = false;
                _spriteAnimator.PlayAnimation(JUMP_NAME);
                while (!_animFinished) yield return null;

                IsInvulnerable = true;
                Vector3 jumpStart = transform.position;
                Vector3 jumpTarget;
                // For example, from (0,0) toward a target at (16,0), the first leap aims at (8,0)
                // and the second at wherever the target is when that leap begins.
                if (jumpCount == 0)
                {
                    jumpTarget = (transform.position + Target.transform.position) * .5f;
                }
                else
                {
                    jumpTarget = Target.transform.position;
                }
                float time = 0;
                int flyCount = 0;

                while (flyCount < 3)
                {
                    ++flyCount;
                    _animFinished = false;
                    _spriteAnimator.PlayAnimation(FLY_NAME);

                    while (!_animFinished)
                    {
                        time += Time.deltaTime;
                        // Position follows elapsed time over JumpTime; Vector3.Lerp clamps, so
                        // after JumpTime the monster stays on the landing point. Time keeps
                        // counting across all three fly cycles, and the scale curve is sampled at
                        // the raw elapsed seconds.
                        float lerp = time / JumpTime;
                        float jumpScale = JumpScaleCurve.Evaluate(time);
                        transform.localScale = new Vector3(jumpScale, jumpScale, jumpScale);
                        _rigidbody.MovePosition(Vector3.Lerp(jumpStart, jumpTarget, lerp));
                        yield return null;
                    }
                }
                IsInvulnerable = false;
                _animFinished = false;
                _spriteAnimator.PlayAnimation(LAND_NAME);
                while (!_animFinished) yield return null;

                ++jumpCount;
            }
            // Reached after the second landing without contact, so the attack starts from where
            // the monster landed.
            IsInvulnerable = false;
            StartCoroutine(AttackProcedure());
        }
    }
}
