// Stand-in for Unity 4's UnityEngine (not the real engine): Time, advanced by the engine's fixed frame step.
namespace UnityEngine
{
    public sealed class Time
    {
        // Length of one engine frame in unscaled seconds.
        public const float FrameStep = 1f / 30f;

        private static float _timeScale = 1f;
        private static float _time;
        private static float _deltaTime;
        private static float _unscaledTime;
        private static int _frameCount;
        private static float _fixedDeltaTime = 0.02f;

        public static float time
        {
            get { return _time; }
        }

        public static float deltaTime
        {
            get { return _deltaTime; }
        }

        public static float unscaledTime
        {
            get { return _unscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return _unscaledTime; }
        }

        // Unity's project default (0.02 s); there is no separate physics step here.
        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return _frameCount; }
        }

        internal static void Advance()
        {
            _frameCount++;
            _deltaTime = FrameStep * _timeScale;
            _time += _deltaTime;
            _unscaledTime += FrameStep;
        }

        internal static void ResetTime()
        {
            _timeScale = 1f;
            _time = 0f;
            _deltaTime = 0f;
            _unscaledTime = 0f;
            _frameCount = 0;
            _fixedDeltaTime = 0.02f;
        }
    }
}
