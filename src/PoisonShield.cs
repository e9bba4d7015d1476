/*
 * A shield that stuns each monster entering its trigger by raising that monster's StunCount, up to
 * MaxMonsters monsters. The next monster to enter after that releases every listed monster still
 * alive and destroys the shield. It also starts at a random 2D rotation.
 */
namespace ColonialDefense
{
    using System.Collections.Generic;
    using UnityEngine;

    public class PoisonShield : Shield
    {
        public int MaxMonsters = 8;

        private List<Monster> _slowedMonsters;

        protected override void Start()
        {
            base.Start();
            this._slowedMonsters = new List<Monster>(this.MaxMonsters);

            transform.rotation = QuaterionExtentions.Random2D();
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            var m = other.gameObject.GetComponent<Monster>();
            if (m == null)
                return;

            // The monster that triggers the release is not stunned itself, and destroyed monsters
            // in the list are skipped. A monster that enters twice is stunned and listed twice.
            if (this._slowedMonsters.Count == this.MaxMonsters)
            {
                foreach (var monster in this._slowedMonsters)
                {
                    if (monster != null)
                        monster.StunCount -= 1;
                }

                AudioUtilities.Play(this.ShieldDownSound, 1.0f);
                Destroy(this.gameObject);
            }
            else
            {
                m.StunCount += 1;
                _slowedMonsters.Add(m);
            }
        }
    }
}
