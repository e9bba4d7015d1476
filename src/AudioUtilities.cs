/*
 * Keeps one audio player alive across scene loads: the first instance becomes Instance, and any
 * later copy destroys itself. Effects go through the static Play methods, which reuse an idle
 * AudioSource from a growing pool on this object or add a new one. Music uses a single dedicated
 * source; Update polls it to detect a track ending and fires OnBGMEnd. The settings callback stops
 * or restarts music when the BGM setting changes. AppSettings.Instance must already exist when
 * Awake runs, because Awake subscribes to it and the play methods read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ColonialDefense
{
    /// <summary>
    /// Persistent singleton that plays sound effects and music, following the settings for both.
    /// </summary>
    public class AudioUtilities : MonoBehaviour
    {
        public static AudioUtilities Instance
        {
            get;
            private set;
        }

        public AudioClip[] BGMSoundtrack;

        /// <summary>
        /// Raised once when a music clip has played to its end; listeners subscribe again for the
        /// next track.
        /// </summary>
        public Action<AudioClip> OnBGMEnd;

        private AudioSource _musicSource;
        private bool _isPlayingMusic;
        private List<AudioSource> _effectSources = new List<AudioSource>();

        void Awake()
        {
            // A second copy, such as one in a reloaded scene, removes itself so that the object
            // carried over by DontDestroyOnLoad stays the only instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            _musicSource = gameObject.AddComponent<AudioSource>();
            AppSettings.Instance.OnSettingsChanged += OnSettingsChanged;
        }

        void Update()
        {
            // Polled every frame because AudioSource raises no end event. The flag tells a track
            // that ran out apart from one that was never started or was stopped on purpose; both
            // of those paths clear the flag first.
            if (_isPlayingMusic && !_musicSource.isPlaying)
            {
                _isPlayingMusic = false;
                // The handler is taken and cleared before the call, so OnBGMEnd fires once per
                // track. A listener that subscribes again inside its callback, for example while
                // calling PlayMusic with the next clip, stays registered for that next track.
                Action<AudioClip> onEnd = OnBGMEnd;
                OnBGMEnd = null;
                if (onEnd != null)
                {
                    onEnd(_musicSource.clip);
                }
            }
        }

        public static void Play(AudioClip clip)
        {
            Play(clip, 1f);
        }

        public static void Play(AudioClip clip, float volume)
        {
            // Returns silently for a null clip, before any instance exists, or when effects are
            // switched off.
            if (clip == null || Instance == null || !AppSettings.Instance.PlaySoundFx)
                return;

            // The pool grows only when every source is busy, so it ends up as large as the most
            // effects heard at once; sources are never removed.
            AudioSource source = Instance._effectSources.Find(s => !s.isPlaying);
            if (source == null)
            {
                source = Instance.gameObject.AddComponent<AudioSource>();
                Instance._effectSources.Add(source);
            }
            source.clip = clip;
            source.volume = volume;
            source.Play();
        }

        public static void PlayRandom(AudioClip[] clips, float volume)
        {
            if (clips == null || clips.Length == 0)
                return;

            // Random.Range with int arguments excludes the upper bound, so three clips give index
            // 0, 1 or 2.
            Play(clips[UnityEngine.Random.Range(0, clips.Length)], volume);
        }

        public static void PlayMusic(AudioClip clip)
        {
            if (Instance == null)
                return;

            AudioSource source = Instance._musicSource;
            source.Stop();
            source.clip = clip;
            // The flag is cleared before deciding whether to play, so a replaced track is not
            // reported to OnBGMEnd as finished. A clip set while BGM is off is kept on the source,
            // and OnSettingsChanged starts it later.
            Instance._isPlayingMusic = false;
            if (clip != null && AppSettings.Instance.PlayBgm)
            {
                source.Play();
                Instance._isPlayingMusic = true;
            }
        }

        private void OnSettingsChanged()
        {
            // Turning BGM off stops the track and clears the flag so Update reports no end.
            // Turning it on restarts the stored clip from its beginning, because Stop rewound it.
            if (!AppSettings.Instance.PlayBgm && _isPlayingMusic)
            {
                _isPlayingMusic = false;
                _musicSource.Stop();
            }
            else if (AppSettings.Instance.PlayBgm && !_isPlayingMusic && _musicSource.clip != null)
            {
                _musicSource.Play();
                _isPlayingMusic = true;
            }
        }
    }
}
