/*
 * Drives an enemy that walks toward a vehicle target, attacks it in a repeating loop timed by its
 * animation once its trigger touches it, and dies when Health reaches zero. Start gets components
 * and launches MoveToVehicleUpdate, and OnTriggerEnter2D swaps that coroutine for AttackProcedure.
 * Infect moves the monster onto a second track: it chases another monster supplied by
 * MonsterManager, infects it on contact and then seeks the next, while a four-second timer kills
 * it. StunCount and SlowCount are shared counters read by Update and both movement loops.
 * OnLevelEnd halts this object's coroutines and its animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Rand = UnityEngine.Random;

namespace ColonialDefense
{
    /// <summary>
    /// Subclasses override Start, Update, the movement and attack coroutines and FindAttackAnim;
    /// every death path here ends in OnDeath, which notifies MonsterManager and destroys the
    /// object.
    /// </summary>
    public abstract class Monster : MonoBehaviour 
    {
        protected const string WALK_NAME = "Walk";

        //core
        protected Vehicle    Target;
        /// <summary>
        /// Set only while infected: the monster being chased, claimed from MonsterManager and
        /// handed back through ReleaseInfectionTarget.
        /// </summary>
        protected Monster    InfectedTarget;
        [HideInInspector]
        public    bool       IsInfected;
        public    GameObject Body;
        public    AudioClip  AttackSound;
        
        //monster variables
        public float   Speed        = 1.0f;
        /// <summary>
        /// Degrees per second in MoveToVehicleUpdate; MoveToMonsterUpdate turns four times as fast.
        /// </summary>
        public float   TurnSpeed    = 35.0f;
        public float   AttackDelay  = 1.0f;
        /// <summary>
        /// Contact distance for infection: two monsters touch when their centres are within the sum
        /// of their Radius values.
        /// </summary>
        public float   Radius       = 1.0f;
        public bool    HasSplat     = true;
        public float   MaxHealth    = 1.0f;
        
        //co-routine variables
        protected bool     _hasReachedTarget;
        protected bool     _hasLevelEnded;
        protected Rigidbody2D _rigidbody;
        protected float    BackingHealth;
        protected SpriteRenderer _sprite;
        public Vector3      BloodOffset;

        //Slow time 
        protected float SlowFactor;

        public int BaseScore = 10;
        public bool IsEnemy = true;
        public bool HasWalk = true;

        public SpriteAnimation WalkAnim;
        public SpriteAnimation AttackAnim;

        /// <summary>
        /// Any value above zero means the slow or stun is active, so overlapping effects can be
        /// counted rather than overwritten.
        /// </summary>
        public int SlowCount;
        public int StunCount;
        public int CurrentDOT_ID;

        protected SpriteAnimator _spriteAnimator;

        public bool IsInvulnerable;

        /// <summary>
        /// Assigning zero or less calls OnDeath straight from the setter, so TakeDamage, OnTap and
        /// Start can each trigger death.
        /// </summary>
        public virtual float Health
        {
            set
            {
                BackingHealth = value;
                if (value <= 0)
                {
                    OnDeath();
                }
            }
            get { return BackingHealth;}
        }

        /// <summary>
        /// MaxHealth must be above zero, since the Health assignment here would otherwise call
        /// OnDeath during Start.
        /// </summary>
        protected virtual void Start () 
        {
            _sprite = GetComponentInChildren<SpriteRenderer>();
            _rigidbody = GetComponent<Rigidbody2D>();
            _spriteAnimator = GetComponentInChildren<SpriteAnimator>();

            Health = MaxHealth;

            StartCoroutine(MoveToVehicleUpdate());
            SlowFactor = 0.5f;
       
            if(HasWalk == true)
            {
                _spriteAnimator.PlayAnimation(WALK_NAME);
            }
       
        }

        /// <summary>
        /// Keeps animation speed in step with status effects: stun freezes it at 0, slow runs it at
        /// SlowFactor, otherwise full speed. Skipped after the level ends so the freeze from
        /// OnLevelEnd stays.
        /// </summary>
        protected virtual void Update()
        {

            if(!_hasLevelEnded)
            {

                if(StunCount > 0 )
                {
                    _spriteAnimator.PlaybackRate = 0.0f;
                }
                else
                {
                    _spriteAnimator.PlaybackRate = SlowCount > 0 ? SlowFactor : 1.0f;
                }
            }

        }
        /// <summary>
        /// Sets the flag both movement loops check; coroutines started on MonsterManager, such as
        /// the infection timer, are not stopped by this object's StopAllCoroutines.
        /// </summary>
        public void OnLevelEnd()
        {
            _hasLevelEnded = true;
            StopAllCoroutines();
            GetComponentInChildren<SpriteAnimator>().PlaybackRate = 0.0f;
        }
        /// <summary>
        /// Each tap removes one point, e.g. MaxHealth 3 dies on the third tap.
        /// </summary>
        public virtual void OnTap()
        {
            --Health;
        }
        /// <summary>
        /// Starts attacking only on the first contact with its own vehicle; _hasReachedTarget stops
        /// later contacts restarting the attack, and StopAllCoroutines ends the walking loop first.
        /// </summary>
        public virtual void OnTriggerEnter2D(Collider2D other)
        {
            if (Target == null)
            {
                return;    
            }
            if (IsInfected)
            {
                return;
            }
            if (other.gameObject == Target.gameObject && !_hasReachedTarget)
            {
                _hasReachedTarget = true;
                StopAllCoroutines();
                StartCoroutine(AttackProcedure());                
            }     
        }
        /// <summary>
        /// Returns true when this hit leaves Health at or below zero, which means OnDeath already
        /// ran inside the setter.
        /// </summary>
        public virtual bool TakeDamage(float damage)
        {
            Health -= damage;
            return Health <= 0;
        }
        /// <summary>
        /// awardPoints false takes MonsterManager's path without the event. The corpse copies
        /// _sprite.color so an infection tint carries over, the splat sits at BloodOffset rotated
        /// into the monster's facing, and a held infection target is released so another monster
        /// can claim it.
        /// </summary>
        protected virtual void OnDeath(bool awardPoints = true)
        {
            if(awardPoints)
                MonsterManager.Instance.NotifyMonsterDeath(this);
            else
                MonsterManager.Instance.NotifyMonsterDeathWithoutEvent(this);

            if (Body != null)
            {
                var body = Instantiate(Body, transform.position, transform.rotation) as GameObject;
                var bodySprite = body
                    .GetComponentInChildren<SpriteRenderer>();
                bodySprite.color = _sprite.color;
            }
            if (HasSplat)
            {
                BloodManager.Instance.RequestSplat((transform.position + transform.rotation* BloodOffset).ToV2());
            }

            if (InfectedTarget != null)
            {
                MonsterManager.Instance.ReleaseInfectionTarget(InfectedTarget);
            }
            DestroyObject(gameObject);
        }
        
        /// <summary>
        /// The death timer runs on MonsterManager rather than this object, so the StopAllCoroutines
        /// inside FindAndAttackInfectedTarget cannot cancel it; four seconds later the monster dies
        /// with points awarded.
        /// </summary>
        public void Infect(Monster infectionSource, Color infectionColor)
        {
            IsInfected = true;
            _sprite.color = infectionColor;
            MonsterManager.Instance.StartCoroutine(InfectionDeath(4.0f, this));
            FindAndAttackInfectedTarget();
        }
        /// <summary>
        /// The target is checked because the monster may already be destroyed before the timer
        /// fires; Unity's null test reports destroyed objects as null.
        /// </summary>
        private IEnumerator InfectionDeath(float time, Monster target)
        {
            yield return new WaitForSeconds(time);
            if (target != null)
            {
                target.OnDeath();
            }
        }
        /// <summary>
        /// Stops whatever this monster was doing, then chases the monster MonsterManager returns
        /// for this position, or polls until one is available.
        /// </summary>
        private void FindAndAttackInfectedTarget()
        {
            var infectionTarget = MonsterManager.Instance.GetInfectionTarget(transform.position);
            StopAllCoroutines();
            if (infectionTarget != null)
            {
                InfectedTarget = infectionTarget;
                StartCoroutine(MoveToMonsterUpdate());
            }
            else
            {
                InfectedTarget = null;
                StartCoroutine(WaitForInfectionTarget());
            }
        }
        /// <summary>
        /// Polls ten times a second; once a target appears it starts the chase as a separate
        /// coroutine and ends itself.
        /// </summary>
        private IEnumerator WaitForInfectionTarget()
        {
            while (InfectedTarget == null)
            {
                yield return new WaitForSeconds(0.1f);
                var newTarget = MonsterManager.Instance.GetInfectionTarget(transform.position);
                if (newTarget != null)
                {
                    InfectedTarget = newTarget;
                    StartCoroutine(MoveToMonsterUpdate());
                    yield break;
                }
            }
        }
        /// <summary>
        /// Roach overrides this to pick an attack clip matching its damage.
        /// </summary>
        protected virtual SpriteAnimation FindAttackAnim()
        {
            return _spriteAnimator.FindAnimation("Attack");
        }
        /// <summary>
        /// About 57.2958; converts Atan2 and Acos results to degrees for Quaternion.Euler.
        /// </summary>
        const float RADS_TO_DEGREES = 180f/Mathf.PI;
        
        /// <summary>
        /// First phase waits frame by frame until a level exists, then takes a vehicle target and
        /// snaps to face it. Second phase, on each unstunned frame, turns toward the target by at
        /// most TurnSpeed degrees per second and moves along its facing, until the trigger sets
        /// _hasReachedTarget or the level ends.
        /// </summary>
        protected virtual IEnumerator MoveToVehicleUpdate()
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
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, RADS_TO_DEGREES * Mathf.Atan2(toTarget.y, toTarget.x)));
                toTarget.Normalize();
            }
            while (!_hasReachedTarget && !_hasLevelEnded)
            {
                if (StunCount > 0)
                {
                    yield return null;
                    continue;
                }
                toTarget = Target.transform.position - transform.position;
                toTarget.Normalize();
                // A dot of 0.995 is about 5.7 degrees off; inside that cone the monster moves
                // straight at the target without turning.
                if (Vector3.Dot(toTarget,transform.right) < 0.995f)
                {
                    var degreesTo = (RADS_TO_DEGREES*Mathf.Acos(Vector3.Dot(toTarget, transform.right)));
                    // E.g. TurnSpeed 35 at 0.02 seconds per frame allows 0.7 degrees; a smaller
                    // remaining angle snaps exactly onto the target.
                    var maxTurn = TurnSpeed*Time.deltaTime;
                    if (degreesTo < maxTurn)
                    {
                        transform.rotation = Quaternion.Euler(new Vector3(0, 0, RADS_TO_DEGREES * Mathf.Atan2(toTarget.y, toTarget.x)));
                    }
                    else
                    {
                        Vector3 forward = transform.right;
                        // Z of the 2D cross product: positive means the target lies
                        // counter-clockwise, so its sign picks the shorter turning direction.
                        float turnDirection = forward.x*toTarget.y - forward.y*toTarget.x;
                        turnDirection   = Mathf.Sign(turnDirection);
                        transform.rotation *= Quaternion.Euler(0, 0, turnDirection*maxTurn);
                    }
                    // While still turning, movement follows the new facing rather than the direct
                    // line, giving a curved approach.
                    toTarget = transform.right;
                }
                var speedMod = SlowCount > 0 ? SlowFactor : 1.0f;
                // E.g. Speed 1, slowed by 0.5, at 0.02 seconds per frame moves 0.01 units.
                _rigidbody.MovePosition(transform.position + toTarget*Speed*speedMod*Time.deltaTime);
                yield return null;
            }
        }
        /// <summary>
        /// Chases InfectedTarget with four times the turn rate and 3.5 times the speed of the
        /// vehicle walk. Contact hands over to InfectedAttackProcedure; if the loop ends without
        /// contact, a new target is sought.
        /// </summary>
        protected virtual IEnumerator MoveToMonsterUpdate()
        {
            while (InfectedTarget != null && !_hasLevelEnded)
            {
                var toTarget = InfectedTarget.transform.position - transform.position;
                var dist = toTarget.magnitude;
                toTarget.Normalize();
                if (StunCount > 0)
                {
                    yield return null;
                    continue;
                }
                var dot = Vector3.Dot(toTarget, transform.right);
                var dotMod = 1.0f;
                if(dot < 0.995f )
                {
                    var degreesTo = (RADS_TO_DEGREES*Mathf.Acos(Vector3.Dot(toTarget, transform.right)));
                    var maxTurn = TurnSpeed*Time.deltaTime*4.0f;
                    if (degreesTo  < maxTurn)
                    {
                        transform.rotation = Quaternion.Euler(new Vector3(0, 0, RADS_TO_DEGREES * Mathf.Atan2(toTarget.y, toTarget.x)));
                    }
                    else
                    {
                        Vector3 forward = transform.right;
                        float turnDirection = forward.x*toTarget.y - forward.y*toTarget.x;
                        turnDirection = Mathf.Sign(turnDirection);

                        transform.rotation *= Quaternion.Euler(0, 0, turnDirection*maxTurn);
                        // Scales forward speed by how well it faces the target: sideways or away
                        // gives 0 so it turns in place, and a dot of 0.5 moves at half speed.
                        dotMod = Mathf.Clamp01(dot);
                    }
                    toTarget = transform.right;
                }
                var speedMod = SlowCount > 0 ? SlowFactor : 1.0f;
                _rigidbody.MovePosition(transform.position +
                                        toTarget*dotMod*3.5f*Speed*speedMod*Time.deltaTime);
                if (dist <= Radius + InfectedTarget.Radius)
                {
                    StartCoroutine(InfectedAttackProcedure());
                    yield break;
                }
                yield return null;
            }

            FindAndAttackInfectedTarget();
        }
        /// <summary>
        /// Waits until the animator reports the end of an animation named "Attack", then damages
        /// the vehicle and starts a fresh copy of itself, so attacks repeat once per animation
        /// cycle until this object's coroutines are stopped.
        /// </summary>
        protected virtual IEnumerator AttackProcedure()
        {
            var newAttackFinished = false;
            _spriteAnimator.TransistionAtEnd(FindAttackAnim());
            // Each pass adds its handler and removes it once the attack has ended.
            System.Action<string> onAttackEnd = (n) => { if (n == "Attack") newAttackFinished = true; };
            _spriteAnimator.OnAnimationEnd += onAttackEnd;
            AudioUtilities.Play(AttackSound);
            
            while (true)
            {
                yield return null;
                if (newAttackFinished) break;
            }
            _spriteAnimator.OnAnimationEnd -= onAttackEnd;

            // Damage lands when the swing animation ends, not when it starts.
            Target.OnTakeDamage(this);
            StartCoroutine(AttackProcedure());
        }
        /// <summary>
        /// Same timed wait as AttackProcedure; on contact it passes the infection and this
        /// monster's current tint on, returns the target to MonsterManager and looks for the next
        /// one. If the target vanished mid-swing it just looks again.
        /// </summary>
        protected virtual IEnumerator InfectedAttackProcedure()
        {
            var newAttackFinished = false;
            _spriteAnimator.TransistionAtEnd(FindAttackAnim());
            System.Action<string> onAttackEnd = (n) => { if (n == "Attack") newAttackFinished = true; };
            _spriteAnimator.OnAnimationEnd += onAttackEnd;
            AudioUtilities.Play(AttackSound);
            
            while (true)
            {
                yield return null;
                if (newAttackFinished) break;
            }
            _spriteAnimator.OnAnimationEnd -= onAttackEnd;
            
            if (InfectedTarget != null)
            {
                InfectedTarget.Infect(this, _sprite.color);
                MonsterManager.Instance.ReleaseInfectionTarget(InfectedTarget);
                FindAndAttackInfectedTarget();
            }
            else
            {
                FindAndAttackInfectedTarget();
            }
        }
    }
}
