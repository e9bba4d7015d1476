/*
 * Requires an AudioSource and caches it at Start, along with the background-music and sound-effect
 * flags read from AppSettings. It listens for settings changes until destroyed.
 */
using UnityEngine;

namespace ColonialDefense
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundPlayer : MonoBehaviour
    {
        #region Private props

        private AudioSource _audioSource;
        private bool _isPlayingBgm;
        private bool _isPlayingSfx;

        #endregion

        #region Lifetime methods

        private void Start()
        {
            _audioSource = GetComponent<AudioSource>();

            // Flags are read once here, and later changes arrive only through OnSettingsChanged.
            _isPlayingBgm = AppSettings.Instance.PlayBgm;
            _isPlayingSfx = AppSettings.Instance.PlaySoundFx;
            // Paired with the removal in OnDestroy so the settings singleton keeps no handler for
            // a destroyed player.
            AppSettings.Instance.OnSettingsChanged += OnSettingsChanged;
        }

        private void OnDestroy()
        {
            AppSettings.Instance.OnSettingsChanged -= OnSettingsChanged;
        }

        #endregion

        #region Public methods

        public void PlaySound(AudioClip sound)
        {
        }

        public void PlayBgm(AudioClip bgm)
        {
        }
        #endregion

        #region Private methods

        private void OnSettingsChanged()
        {
        }

        #endregion
    }
}
