/*
 * A turret in a shield slot that repeatedly scans for an enemy, turns toward it and fires a shot.
 * Start is replaced so that none of the base shield setup runs; only scanning begins. Scanning
 * checks every 0.25 seconds for the in-range enemy most nearly in line with the turret's facing.
 * It then hands over to a coroutine that turns toward that enemy at TurnSpeed degrees per second,
 * fires once the enemy is within one frame's turn, waits Cooldown and returns to scanning. The
 * Health setter skips the color fade and keeps only the destroy-at-zero step.
 */
namespace ColonialDefense
{
    using System.Collections;
    using UnityEngine;

    public class TurretShield : Shield
    {
        public GameObject LaserShotPrefab;
        public Transform BarrelTransform;

        /// <summary>
        /// Seconds after a shot before scanning starts again.
        /// </summary>
        public float Cooldown = 1.0f;
        public float MaxRange = 10.0f;
        public AudioClip LaserFireSound;

        public SpriteAnimator BarrelAnimator;
        public SpriteAnimation FireAnimation;
        /// <summary>
        /// Degrees per second the turret turns while aiming.
        /// </summary>
        public float TurnSpeed = 60.0f;
        public float IdleTurnSpeed = 30.0f;

        #region Properties

        public override int Health
        {
            get
            {
                return base.Health;
            }
            set
            {
                this._health = value;
                if (value <= 0)
                {
                    AudioUtilities.Play(this.ShieldDownSound, 1.0f);
                    Destroy(this.gameObject);
                }
            }
        }


        #endregion

        #region Lifecycle

        protected override void Start()
        {
            this.StartCoroutine(this.WaitForTarget());
        }

        protected override void Update()
        {
        }

        #endregion

        #region Coroutines
        private IEnumerator WaitForTarget()
        {
            Monster target = null;
            while (target == null)
            {
                // The wait comes before each search, so a target is looked for at most every 0.25
                // seconds.
                yield return new WaitForSeconds(0.25f);
                target = this.FindClosestTarget();
            }

            // Aiming runs as its own coroutine; this one ends here.
            this.StartCoroutine(this.KillTarget(target));
        }

        private IEnumerator KillTarget(Monster target)
        {
            while (target != null)
            {
                Vector3 toTarget = (target.transform.position - this.transform.position).normalized;

                // Angle in degrees between the facing (transform.right) and the target direction,
                // from 0 to 180, since the dot of two unit vectors is the cosine of that angle.
                float degreesTo = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(toTarget, this.transform.right));
                // Example: TurnSpeed 60 at 60 frames per second allows 1 degree per frame, so the
                // turret fires once the target is within 1 degree.
                float maxTurn = TurnSpeed * Time.deltaTime;

                if (degreesTo < maxTurn)
                {
                    AudioUtilities.Play(this.LaserFireSound, 1.0f);

                    var laserObj =
                        Instantiate(this.LaserShotPrefab, this.BarrelTransform.position,
                            this.transform.rotation) as GameObject;
                    TurretShot laser = laserObj.GetComponent<TurretShot>();
                    laser.Fire(toTarget);

                    this.BarrelAnimator.PlayAnimation(this.FireAnimation);
                    yield return new WaitForSeconds(this.Cooldown);
                    // After firing, a fresh scan picks the next target, which may be the same
                    // monster.
                    this.StartCoroutine(this.WaitForTarget()); //Return to scanning for new targets
                    yield break;
                }

                Vector3 forward = this.transform.right;
                // The z part of the 2D cross product of facing and target direction is positive
                // when the target lies counter-clockwise, so its sign turns the turret the shorter
                // way.
                float turnDirection = forward.x*toTarget.y - forward.y*toTarget.x;
                turnDirection = Mathf.Sign(turnDirection);

                this.transform.rotation *= Quaternion.Euler(0f, 0f, (turnDirection*maxTurn));
                yield return null;
            }
            // Reached when the target is destroyed before the turret lines up; scanning resumes.
            this.StartCoroutine(this.WaitForTarget()); //Return to scanning for new targets
        }
        #endregion

        #region Methods

        /// <summary>
        /// Picks the enemy with the highest dot product against the facing, meaning the one needing
        /// the smallest turn rather than the nearest. Any enemy in range beats the -1 starting
        /// value unless it sits exactly behind the turret.
        /// </summary>
        private Monster FindClosestTarget()
        {
            Monster closestMonster = null;
            var colliders = Physics2D.OverlapCircleAll(this.transform.position, this.MaxRange, LayerMasks.Monster);

            float closestDot = -1.0f;
            Vector3 forward = this.transform.right;

            foreach (Collider2D col in colliders)
            {
                Monster monster = col.gameObject.GetComponent<Monster>();
                if (monster == null || !monster.IsEnemy)
                    continue;

                Vector3 toMonster = (monster.transform.position - this.transform.position).normalized;
                float newDot = Vector3.Dot(toMonster, forward);
                if (newDot > closestDot)
                {
                    closestDot = newDot;
                    closestMonster = monster;
                }
            }

            return closestMonster;
        }
        #endregion
    }
}
