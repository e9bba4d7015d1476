/*
 * A shield that, when its health reaches zero, damages every monster found within a radius, plays
 * an explosion sound, spawns an explosion effect and removes itself. Its Health setter replaces
 * the base one so that the zero-health branch calls Explode before destroying the object. A flag
 * makes sure repeated zero-health sets explode only once.
 */
namespace ColonialDefense
{
    using UnityEngine;

    public class BombShield : Shield
    {
        public AudioClip ExplodeSound;
        public GameObject ExplodePrefab;

        /// <summary>
        /// Radius is in world units around the shield's position; Damage is passed unchanged to
        /// each found monster's TakeDamage.
        /// </summary>
        public float Radius = 6.0f;
        public float Damage = 2.0f;

        /// <summary>
        /// Set by the first Explode call, so any later call returns at once.
        /// </summary>
        private bool _hasExploded;

        private void Explode()
        {
            // A second hit before the shield is gone sets off nothing more.
            if (this._hasExploded)
            {
                return;
            }
            this._hasExploded = true;

            // Only colliders on the monster layer are returned, and those without a Monster
            // component are skipped below.
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position.ToV2(), this.Radius, LayerMasks.Monster);
            foreach (Collider2D col in cols)
            {
                var monster = col.gameObject.GetComponent<Monster>();
                if (monster)
                {
                    monster.TakeDamage (this.Damage);
                }
            }

            AudioUtilities.Play(this.ExplodeSound, 1.0f);
            Instantiate(this.ExplodePrefab, this.transform.position, this.transform.rotation);
            Destroy(this.gameObject);
        }

        public override int Health
        {
            get
            {
                return this._health;
            }
            set
            {
                this._health = value;
                if (value <= 0)
                {
                    AudioUtilities.Play(this.ShieldDownSound, 1.0f);
                    Explode ();
                 	Destroy (this.gameObject);
                }
                else
                {
                    // HealthColors is indexed by the health value, so health 2 reads
                    // HealthColors[2] and the array needs MaxHealth + 1 entries.
                    this.SetColorTarget(this.HealthColors[value]);
                }
            }
        }
    }
}
