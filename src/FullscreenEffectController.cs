/*
 * Fades a full-screen UI Image between two colours. A caller starts an effect, and a coroutine
 * blends the colours each frame by sampling a curve; IsBusy blocks overlapping effects until the
 * coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense {
    public class FullscreenEffectController : MonoBehaviour {
        public Image EffectTarget;
        static FullscreenEffectController _instance;
        public static FullscreenEffectController Instance {
            get {
                // Falls back to a scene search when read before Awake has assigned the instance.
                if (_instance == null) {
                    _instance = FindObjectOfType<FullscreenEffectController>();
                }
                return _instance;
            }
        }

        void Awake() {
            _instance = this;
            IsBusy = false;
            EffectTarget.color = new Color( 0, 0, 0, 1 );
        }

        public bool IsBusy { get; private set;}

        public void PlayBasicEffect( AnimationCurve curve, Color color1, Color color2, float duration ) {
            // A request made while an effect is running is dropped, not queued.
            if( !IsBusy ) {
                StartCoroutine( RunEffect( curve, color1, color2, duration ) );
            }
        }
        public void PlayBasicEffect( FullscreenEffect effect ) {
            PlayBasicEffect( effect.Curve, effect.Color1, effect.Color2, effect.Duration );
        }

        IEnumerator RunEffect( AnimationCurve curve, Color color1, Color color2, float duration ) {
            IsBusy = true;
            var time = 0f;
            while( time < duration ) {
                time += Time.deltaTime;
                // The curve is sampled with elapsed seconds, not a 0–1 fraction, so its time axis
                // should cover the duration; with duration 2 it is read from about 0 to just past
                // 2.
                float factor = curve.Evaluate( time );
                Color currentColor = Color.Lerp( color1, color2, factor );
                // An almost transparent colour (alpha at most 0.02) disables the Image so it stops
                // drawing.
                EffectTarget.enabled = currentColor.a > 0.02f;
                EffectTarget.color = currentColor;
                yield return null;
            }
            IsBusy = false;
        }
    }
}
