/*
 * Tracks one touch from start to end for TouchInputController and raises the same tap and swipe
 * events, tagged with the finger id. A start, either Began or the first Moved or Ended event seen
 * when Began was missed, resets the swipe; unless the point overlaps a UIBlocking collider, it
 * marks the touch valid, starts the swipe and fires OnTapDown. Moves feed the swipe, and Ended
 * fires OnTapUp, plus OnSwipeFinished when two or more points were kept.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace ColonialDefense
{
    public class SingleFingerHandler
    {
        public event Action<Vector2, int> OnTapDown;
        public event Action<Vector2, int> OnTapUp;
        public event Action<SwipePoint, SwipePoint, int> OnSwipeMoved;
        public event Action<InputSwipe> OnSwipeFinished;

        private TouchInputController _controller;
        private InputSwipe _swipe;

        private int _fingerID;
        private Touch _lastTouch;

        private Vector2 _touchStartPoint;
        private bool _validStart;
        private bool _hasStarted;

        public SingleFingerHandler(TouchInputController controller)
        {
            _controller = controller;
            _swipe = new InputSwipe();
        }

        /// <summary>
        /// Binds a pooled handler to a new finger and makes its next event count as a start.
        /// </summary>
        public void Setup(int fingerID)
        {
            _fingerID = fingerID;
            _hasStarted = false;
        }

        public void HandleTouch(Touch touch)
        {
            switch (touch.phase)
            {

                case TouchPhase.Began:
                    StartTouch(touch);
                    break;

                case TouchPhase.Canceled:
                    // Returns this handler to the controller's pool without raising any event.
                    _controller.RecycleTouchHandler(this, _fingerID);
                    break;

                case TouchPhase.Moved:
                    if (!_hasStarted)
                    {
                        StartTouch(touch);
                    }

                    var movedPos = Camera.main.ScreenToWorldPoint(touch.position);

                    if (_swipe.TryAddPoint(movedPos))
                    {
                        if (OnSwipeMoved != null)
                        {
                            OnSwipeMoved(_swipe.LastPoint, _swipe.SecLastPoint, _fingerID);
                        }
                    }

                    break;

                case TouchPhase.Stationary:
                    break;
                // If Began was never seen, the end itself starts the touch, so a one-frame tap
                // still raises OnTapDown before OnTapUp.
                case TouchPhase.Ended:
                    if (!_hasStarted)
                    {
                        StartTouch(touch);
                    }

                    // Touches that began over UI raise nothing on release.
                    if (!_validStart)
                    {
                        return;
                    }

                    var endPos = Camera.main.ScreenToWorldPoint(touch.position);

                    // Unlike the mouse controller, each valid end raises OnTapUp, and a swipe
                    // additionally raises OnSwipeFinished.
                    OnTapUp(endPos, _fingerID);
                    _swipe.FinishSwipe();
                    if (_swipe.IsValid)
                    {
                        OnSwipeFinished(_swipe);
                    }
                    
                    break;
            }

            _lastTouch = touch;
        }

        private void StartTouch(Touch touch)
        {
            _hasStarted = true;
            _swipe.Reset();

            var pos = Camera.main.ScreenToWorldPoint(touch.position);
            // A touch that lands on any collider in the UIBlocking layer is ignored for taps and
            // swipes.
            if (IsOverUI(pos))
            {
                _validStart = false;
                return;
            }
            _validStart = true;

            _touchStartPoint = pos;
            _swipe.StartSwipe(_touchStartPoint);
            OnTapDown(_touchStartPoint, touch.fingerId);
        }

        private bool IsOverUI(Vector2 point)
        {
            // Uses a 2D physics overlap against the UI layer mask rather than the event system
            // that the mouse controller checks.
            return Physics2D.OverlapPointAll(point, LayerMasks.UI).Length > 0;
        }
    }
}
