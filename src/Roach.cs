/*
 * A Monster whose look reflects damage: each change to Health picks walk and attack clips from
 * arrays indexed by health lost, keeping whichever activity is playing. Its own Start replaces the
 * base one, with a 0.75 slow factor and no fixed walk clip.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ColonialDefense
{
    class Roach : Monster
    {
        public  AnimationClip[] RoachHealthStates;
        public SpriteAnimation[] RoachWalkAnims;
        public SpriteAnimation[] RoachAttackAnims;
        int _lastIndex = -1;
        /// <summary>
        /// Dying returns before UpdateArt, so no art change is attempted once OnDeath has run.
        /// </summary>
        public override float Health
        {
            set 
            {
                BackingHealth = value;
                if (value <= 0)
                {
                    OnDeath();
                    return;
                }
                UpdateArt();
            }
            get { return BackingHealth;}
        }

        private void UpdateArt()
        {
            // E.g. MaxHealth 3 and Health 1.5 give floor(1.5) = 1, the second art state; ChangeArt
            // ignores indices outside RoachWalkAnims.
            var index = Mathf.FloorToInt(MaxHealth - Health);
            ChangeArt(index);
        }

        private void ChangeArt(int index)
        {
            if(_lastIndex == index)
            {
                return;
            }
            if(index < 0 || index >= RoachWalkAnims.Count())
            {
                return;
            }
            _lastIndex = index;
            if (_spriteAnimator.CurrentAnimation == null)
            {
                _spriteAnimator.PlayAnimation(RoachWalkAnims[index]);
            }
            else
            {
                // Swaps to the matching attack clip when the playing one is named "Attack",
                // otherwise to the walk clip.
                _spriteAnimator.TransitionAnimation(_spriteAnimator.CurrentAnimation.AnimationName == "Attack" ? RoachAttackAnims[index] : RoachWalkAnims[index]);
            }

        }

        /// <summary>
        /// _spriteAnimator must be fetched before Health is assigned, since the setter changes art
        /// through it.
        /// </summary>
        protected override void Start()
        {
            SlowFactor = 0.75f;

            _rigidbody = GetComponent<Rigidbody2D>();
            _spriteAnimator = GetComponentInChildren<SpriteAnimator>();
            Health = MaxHealth;
            ChangeArt(0);
            _sprite = GetComponentInChildren<SpriteRenderer>();
            StartCoroutine(MoveToVehicleUpdate());
        }

        protected override SpriteAnimation FindAttackAnim()
        {
            var index = Mathf.FloorToInt(MaxHealth - Health);
            return RoachAttackAnims[index];
        }

    }

}
