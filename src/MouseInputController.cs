/*
 * Turns left-mouse-button input into the IAbstractInput tap and swipe events, with finger id -1 on
 * each event. A press that is not over an event-system UI element starts tracking: it fires
 * OnTapDown and begins a new swipe; while the button is held, each frame's world position is
 * offered to the swipe, and each kept point raises OnSwipeMoved. On release, a displacement
 * shorter than SegmentDistance counts as a tap and fires OnTapUp; otherwise the swipe is finished
 * and passed to OnSwipeFinished.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace ColonialDefense
{
    public class MouseInputController : MonoBehaviour, IAbstractInput
    {
        public float TapRadius = 0.1f;
        public float SegmentDistance = 0.75f;
        private InputSwipe _currentSwipe;

        private bool _isMouseDown;

        private Vector3 _mouseStart;

        #region IAbstractInput
        public event Action<Vector2, int> OnTapDown;
        public event Action<Vector2, int> OnTapUp;
        public event Action<SwipePoint, SwipePoint, int> OnSwipeMoved;
        public event Action<InputSwipe> OnSwipeFinished;
        #endregion

        // Use this for initialization
        void Start()
        {
            _currentSwipe = new InputSwipe();

            // Empty default handlers let Update invoke OnTapDown and OnTapUp without null checks;
            // subscribers still run alongside them.
            if (OnTapDown == null)
            {
                OnTapDown = (p,i) => { return; };
            }
            if (OnTapUp == null)
            {
                OnTapUp = (p, i) => { return; };
            }
            if (OnSwipeMoved == null)
            {
                OnSwipeMoved = (s,l,i) => { return; };
            }
            if (OnSwipeFinished == null)
            {
                OnSwipeFinished = (s) => { return; };
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Sampling runs before the button checks, so the press frame adds no point beyond the
            // start, while the release frame still adds the final position.
            if (_isMouseDown)
            {
                var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (_currentSwipe.TryAddPoint(pos))
                {
                    if (OnSwipeMoved != null)
                    {
                        // Both points exist here, because a point was just added after StartSwipe.
                        OnSwipeMoved(_currentSwipe.LastPoint, _currentSwipe.SecLastPoint, -1);
                    }
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    _isMouseDown = true;
                    _mouseStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    OnTapDown(_mouseStart.ToV2(), -1);

                    _currentSwipe.Reset();
                    _currentSwipe.StartSwipe(_mouseStart);
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Ignores releases of presses that began over UI.
                if (!_isMouseDown)
                {
                    return;
                }

                _isMouseDown = false;
                var mouseEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // Example: pressing at (0,0) and releasing at (0.5,0) is a tap with the default
                // 0.75, while releasing at (1,0) ends a swipe.
                if (Vector3.Distance(mouseEnd, _mouseStart) < SegmentDistance)
                {
                    OnTapUp(mouseEnd.ToV2(), -1);
                }
                else
                {
                    // FinishSwipe may leave IsValid false when fewer than two points were kept;
                    // the swipe is passed on either way.
                    _currentSwipe.FinishSwipe();
                    if (OnSwipeFinished != null)
                    {
                        OnSwipeFinished(_currentSwipe);
                    }
                }
            }
        }

        /// <summary>
        /// Lets InputController drop its cached reference so the next access builds a new input
        /// source.
        /// </summary>
        public void OnDisable()
        {
            InputController.OnInputLost(this);
        }

        /// <summary>
        /// Draws the current swipe's segments in yellow in the editor scene view.
        /// </summary>
        public void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            if (_currentSwipe == null || _currentSwipe.Points.Count < 2)
            {
                return;
            }
            for (int i = 1; i < _currentSwipe.Points.Count; i++ )
            {
                var prev = _currentSwipe.Points[i - 1];
                var point = _currentSwipe.Points[i];
                
                Gizmos.DrawLine(prev.Point.ToV3(), point.Point.ToV3());
            }
        }
    }
}
