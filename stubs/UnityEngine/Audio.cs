// Stand-in for Unity 4's UnityEngine (not the real engine): AudioClip and AudioSource; nothing is heard, playing time is tracked.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Driver helper: a silent clip of that name and length in seconds.
        public static AudioClip Create(string name, float length)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = length;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startedAt;

        public AudioSource()
        {
            volume = 1f;
            pitch = 1f;
        }

        public AudioClip clip { get; set; }

        public float volume { get; set; }

        public float pitch { get; set; }

        public bool loop { get; set; }

        // True from Play until Stop or until the clip's length has played (unscaled time); a
        // looping source plays until stopped.
        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null)
                {
                    return false;
                }
                if (loop)
                {
                    return true;
                }
                return Time.unscaledTime - _startedAt < clip.length;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
