/*
 * A projectile that stays still until Fire gives it a direction. Each frame it linecasts ahead on
 * the monster layer, sets the health of every enemy it crosses to -1, and moves on. It destroys
 * itself once it leaves the main camera bounds.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class TurretShot : MonoBehaviour
    {
        public float Speed = 15f;
        public float TraceLength = .5f;

        private bool _hasFired;
        private Vector3 _direction;

        void Start()
        {
        }

        public void Fire(Vector3 direction)
        {
            _direction = direction.normalized;
            _hasFired = true;
        }

        void Update()
        {
            if (!_hasFired)
                return;

            // The cast covers this frame's travel plus TraceLength. At Speed 15 and 60 fps that is
            // 0.25 + 0.5 = 0.75 units, so each frame's segment overlaps the next one.
            float movement = TraceLength + Speed*Time.deltaTime;

            Vector3 endPoint = transform.position + _direction*movement;

            var hits = Physics2D.LinecastAll(transform.position, endPoint, LayerMasks.Monster);
            foreach (RaycastHit2D hit in hits)
            {
                Monster monster = hit.transform.GetComponent<Monster>();
                if (monster != null)
                {
                    if (monster.IsEnemy)
                    {
                        // The shot does not stop on a hit, so it can kill several enemies along
                        // its line. Non-enemy monsters are passed over.
                        monster.Health = -1;
                        continue;
                    }
                }
            }

            transform.position += _direction * Speed * Time.deltaTime;

            if (!CameraBounds.MainCameraBounds.Contains(transform.position))
                Destroy(gameObject);
        }
    }
}
