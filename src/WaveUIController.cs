using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    /// <summary>
    /// Shows the wave number as "current/max" and the progress through the current wave as the
    /// horizontal scale of a bar image.
    /// </summary>
    public class WaveUIController : MonoBehaviour
    {
        public Text WaveText;
        public Image WaveProgressBar;

        public float PulseScale = 1.5f;
        public float PulseDuration = 0.5f;

        private int _currentWave;
        private int _maxWave;
        private float _pulseTime = -1f;

        public int CurrentWave
        {
            set
            {
                _currentWave = value;
                UpdateWaveText();
            }
        }

        public int MaxWave
        {
            set
            {
                _maxWave = value;
                UpdateWaveText();
            }
        }

        /// <summary>
        /// 0 at the start of a wave, 1 at its end.
        /// </summary>
        public float WaveProgress
        {
            set
            {
                WaveProgressBar.transform.localScale = new Vector3(value, 1f, 1f);
            }
        }

        public void PulseWaveText()
        {
            _pulseTime = 0f;
        }

        private void UpdateWaveText()
        {
            WaveText.text = _currentWave + "/" + _maxWave;
        }

        /// <summary>
        /// The text grows to PulseScale and back over PulseDuration; a new pulse restarts it.
        /// </summary>
        private void Update()
        {
            if (_pulseTime < 0f)
            {
                return;
            }

            _pulseTime += Time.deltaTime;
            if (_pulseTime >= PulseDuration)
            {
                _pulseTime = -1f;
                WaveText.transform.localScale = Vector3.one;
                return;
            }

            var scale = 1f + (PulseScale - 1f) * Mathf.Sin(_pulseTime / PulseDuration * Mathf.PI);
            WaveText.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
