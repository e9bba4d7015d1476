// Stand-in for Unity 4's UnityEngine (not the real engine): Input, Touch and TouchPhase, fed by the driver frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        private readonly int _fingerId;
        private readonly Vector2 _position;
        private readonly TouchPhase _phase;

        // Driver constructor.
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            _fingerId = fingerId;
            _position = position;
            _phase = phase;
        }

        public int fingerId
        {
            get { return _fingerId; }
        }

        public Vector2 position
        {
            get { return _position; }
        }

        public TouchPhase phase
        {
            get { return _phase; }
        }
    }

    public sealed class Input
    {
        // Set by the driver; taken over at the start of the next frame.
        private static Vector3 _pendingMousePosition;
        private static bool _pendingMouseHeld;
        private static Touch[] _pendingTouches = new Touch[0];

        // Seen by the scripts during a frame.
        private static Vector3 _mousePosition;
        private static bool _mouseHeld;
        private static bool _mouseDown;
        private static bool _mouseUp;
        private static Touch[] _touches = new Touch[0];

        // Driver: mouse position (screen pixels) and whether the left button is held, from the next frame on.
        public static void SetMouse(Vector3 screenPosition, bool down)
        {
            _pendingMousePosition = screenPosition;
            _pendingMouseHeld = down;
        }

        // Driver: the touches of the next frame only.
        public static void SetTouches(params Touch[] touches)
        {
            _pendingTouches = touches ?? new Touch[0];
        }

        public static Vector3 mousePosition
        {
            get { return _mousePosition; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _mouseUp;
        }

        public static int touchCount
        {
            get { return _touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        internal static void BeginFrame()
        {
            bool wasHeld = _mouseHeld;
            _mousePosition = _pendingMousePosition;
            _mouseHeld = _pendingMouseHeld;
            _mouseDown = _mouseHeld && !wasHeld;
            _mouseUp = !_mouseHeld && wasHeld;
            _touches = _pendingTouches;
            _pendingTouches = new Touch[0];
        }

        internal static void EndFrame()
        {
            _mouseDown = false;
            _mouseUp = false;
        }

        internal static void ResetInput()
        {
            _pendingMousePosition = new Vector3(0f, 0f, 0f);
            _pendingMouseHeld = false;
            _pendingTouches = new Touch[0];
            _mousePosition = new Vector3(0f, 0f, 0f);
            _mouseHeld = false;
            _mouseDown = false;
            _mouseUp = false;
            _touches = new Touch[0];
        }
    }
}
