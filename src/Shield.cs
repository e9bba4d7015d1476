/*
 * The base shield placed on vehicles. On start it sets health to MaxHealth, plays a sound and
 * grows along an animation curve. Each monster hit plays a random hit sound and lowers health by
 * one. Every health change fades the sprite toward that health's color over about half a second,
 * and health at or below zero plays the down sound and destroys the shield.
 */
namespace ColonialDefense
{
    using System.Collections;
    using UnityEngine;

    public class Shield : MonoBehaviour
    {
        public int MaxHealth = 3;
        public AudioClip ShieldUpSound;
        public AudioClip ShieldDownSound;
        public AudioClip[] ShieldHitSounds;

        private SpriteRenderer _sprite;

        public AnimationCurve ExpandCurve;

        /// <summary>
        /// Indexed by current health, so entry 0 is never read and the array needs MaxHealth + 1
        /// entries.
        /// </summary>
        public Color[] HealthColors;

        private Color _colorStart;
        private Color _colorTarget;
        /// <summary>
        /// Progress of the color fade from 0 to 1; at 1 or more, Update leaves the color alone.
        /// </summary>
        private float _colorLerp;

        protected int _health;

        public virtual int Health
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
                    Destroy(this.gameObject);
                }
                else
                {
                    this.SetColorTarget(this.HealthColors[value]);
                }
            }
        }

        public virtual void OnHit(Monster monster)
        {
            AudioUtilities.PlayRandom(this.ShieldHitSounds, 1.0f);
            // Goes through the Health setter, so a hit that reaches zero destroys the shield.
            this.Health--;
        }

        protected virtual void Start()
        {
            // Fetched first because the Health assignment below reads the sprite's color through
            // SetColorTarget.
            this._sprite = this.GetComponent<SpriteRenderer>();
            this._colorLerp = 1.0f;
            this.Health = this.MaxHealth;
            AudioUtilities.Play(this.ShieldUpSound, 1.0f);
            this.StartCoroutine(this.Expand());
        }

        protected virtual void Update()
        {
            if (this._colorLerp < 1.0f)
            {
                // At 2 per second a fade takes about half a second; an overshoot past 1 on the
                // last step is clamped by Color.Lerp.
                this._colorLerp += (Time.deltaTime * 2.0f);
                this._sprite.color = Color.Lerp(this._colorStart, this._colorTarget, this._colorLerp);
            }
        }

        #region Coroutines

        /// <summary>
        /// Scales uniformly to ExpandCurve(t) times the starting x scale for about 1.5 seconds. The
        /// final size is the curve's value at the last sampled time, so the original size is kept
        /// only if the curve ends near 1.
        /// </summary>
        private IEnumerator Expand()
        {
            float baseScale = this.transform.localScale.x;
            float factor = 0.0f;
            float time = 0.0f;

            while (time <= 1.50f)
            {
                time += Time.deltaTime;
                factor = this.ExpandCurve.Evaluate(time);

                float newScale = factor * baseScale;
                this.transform.localScale = new Vector3(newScale, newScale, newScale);
                yield return null;
            }
        }
        #endregion
        /// <summary>
        /// Starts the fade from the color now showing, so a hit during a fade continues smoothly
        /// without a jump.
        /// </summary>
        protected void SetColorTarget(Color color)
        {
            this._colorLerp = 0.0f;
            this._colorStart = this._sprite.color;
            this._colorTarget = color;
        }

    }
}
