/*
 * A spinning laser turret. Each frame it rotates its top, linecasts from itself to LaserEndpoint
 * on the monster layer, and damages each vulnerable monster that newly enters the beam. Its
 * lifetime, Duration, drains with time and drops further with every new hit, and the turret
 * destroys itself when it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ColonialDefense
{
    public class LaserTurret : Turret
    {
        public GameObject LaserEndpoint;
        public Transform TopRoot;
        public float Damage = 5f;
        public float RotationSpeed = 60f;
        public float Duration = 25f;
        public float ReductionPerKillFactor = 0.05f;

        private float _reductionPerKill;
        private List<Monster> _hitLastFrame;
        private List<Monster> _hitThisFrame;

        /// <summary>
        /// Does not call base.Start, so the base kill coroutine and its contained-monster list are
        /// not set up for this turret.
        /// </summary>
        protected override void Start()
        {
            _hitLastFrame = new List<Monster>();
            _hitThisFrame = new List<Monster>();

            _remainingKills = MaxKills;
            // Each new hit removes a fixed share of the starting lifetime: 25 * 0.05 = 1.25 s.
            _reductionPerKill = Duration*ReductionPerKillFactor;
        }

        private void Update()
        {
            TopRoot.rotation *= Quaternion.Euler(0, 0, RotationSpeed*Time.deltaTime);

            RaycastHit2D[] hits = Physics2D.LinecastAll(transform.position, LaserEndpoint.transform.position, LayerMasks.Monster);
            foreach (RaycastHit2D hit in hits)
            {
                Monster hitMonster = hit.transform.GetComponent<Monster>();
                if (hitMonster == null)
                    continue;
                if (hitMonster.IsInvulnerable)
                    continue;

                _hitThisFrame.Add(hitMonster);

                // A monster still in the beam from the previous frame is recorded again but not
                // damaged. Damage lands only on the frame a monster enters the beam.
                if (_hitLastFrame.Contains(hitMonster))
                    continue;

                hitMonster.TakeDamage(Damage);
                AudioUtilities.Play(ZapSound, 1f);

                Duration -= _reductionPerKill;
            }

            // Swaps the two lists instead of allocating. The cleared old list becomes next frame's
            // this-frame list, and this frame's hits become the last-frame set.
            _hitLastFrame.Clear();
            List<Monster> tempList = _hitLastFrame;
            _hitLastFrame = _hitThisFrame;
            _hitThisFrame = tempList;
          
            Duration -= Time.deltaTime;
            if(Duration <= 0)
                Destroy(gameObject);
        }
    }
}
