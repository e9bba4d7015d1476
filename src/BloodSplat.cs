/*
 * Drives one pooled blood splat. Setup caches its components once, Reset restarts its sprite
 * animation at full opacity and starts the fade, and when the fade ends the splat hands itself
 * back to BloodManager.
 */
using UnityEngine;
using System.Collections;

namespace ColonialDefense
{
    public class BloodSplat : MonoBehaviour
    {
        private SpriteRenderer _sprite;
        private Animator _animator;
        private SpriteAnimator _spAnimator;
        public float FadeDelay = 1f;
        public float FadeTime = .5f;


        /// <summary>
        /// Must run before Reset, because Reset uses the cached components.
        /// </summary>
        public void Setup()
        {
            _spAnimator = GetComponent<SpriteAnimator>();
            _sprite = GetComponent<SpriteRenderer>();
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Waits FadeDelay, then lowers alpha toward zero over FadeTime. For example, with FadeTime
        /// 0.5 and 0.1 s frames the alpha goes 0.8, 0.6, and so on.
        /// </summary>
        IEnumerator OnSplat()
        {
            yield return new WaitForSeconds(FadeDelay);
            float timer = FadeTime;
            while (timer > 0f)
            {
                timer -= Time.deltaTime;
                _sprite.color = new Color(1f, 1f, 1f, timer / FadeTime);
                yield return null;
            }
            BloodManager.Instance.Return(this);
        }
        public void Reset()
        {
            _sprite.enabled = true;
            _spAnimator.Replay();
            _sprite.color = new Color(1f, 1f, 1f, 1f);
            StartCoroutine(OnSplat());
        }
    }
}
