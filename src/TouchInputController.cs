/*
 * Implements IAbstractInput for touch screens by sending each active touch to its own
 * SingleFingerHandler. Start creates ten handlers in a stack and relays each handler's events to
 * this controller's events. Every frame, a touch whose finger id already has a handler is passed
 * to that handler; otherwise a handler is popped from the stack, bound to the id and given the
 * touch. Handlers return to the stack only through RecycleTouchHandler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ColonialDefense
{
    public class TouchInputController : MonoBehaviour, IAbstractInput
    {
        public float TapRadius = 0.1f;
        public float SegmentDistance = 0.75f;
        private InputSwipe _currentSwipe;

        private bool _isMouseDown;

        private Vector3 _mouseStart;

        private Stack<SingleFingerHandler> _fingerHandlerStack;
        private Dictionary<int, SingleFingerHandler> _fingerHandlersByTouchID;
        #region IAbstractInput
        public event Action<Vector2, int> OnTapDown;
        public event Action<Vector2, int> OnTapUp;
        public event Action<SwipePoint, SwipePoint, int> OnSwipeMoved;
        public event Action<InputSwipe> OnSwipeFinished;
        #endregion

        // Use this for initialization
        void Start()
        {
            // The pool size caps how many fingers can hold handlers at once; Pop on an empty stack
            // throws InvalidOperationException.
            const int maxNumOfFingers = 10;
            _fingerHandlerStack = new Stack<SingleFingerHandler>(maxNumOfFingers);
            for(int i = 0; i < maxNumOfFingers; i ++)
            {
                var fingerHandler = new SingleFingerHandler(this);
                SetupCallbackForFinger(fingerHandler);
                _fingerHandlerStack.Push(fingerHandler);
            }

            _fingerHandlersByTouchID = new Dictionary<int, SingleFingerHandler>(maxNumOfFingers);

            // Empty defaults let the relays below invoke the events without null checks.
            if (OnTapDown == null)
            {
                OnTapDown = (p,i) => { return; };
            }
            if (OnTapUp == null)
            {
                OnTapUp = (p,i) => { return; };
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

        /// <summary>
        /// The relay lambdas read the events at call time, so the defaults set later in Start and
        /// any later subscribers are honoured.
        /// </summary>
        private void SetupCallbackForFinger(SingleFingerHandler finger)
        {
            // I wish it was possible to pass in events 
            finger.OnTapDown += (p,i) => { OnTapDown(p, i); };
            finger.OnTapUp += (p, i) => { OnTapUp(p, i); };
            finger.OnSwipeMoved += (s, f, i) => { OnSwipeMoved(s, f, i); };
            finger.OnSwipeFinished += (s) => { OnSwipeFinished(s); };
        }

        // Update is called once per frame
        void Update()
        {
            for(int i = 0; i < Input.touchCount; i ++)
            {
                var touch = Input.GetTouch(i);
                SingleFingerHandler fingerHandler;

                // Touches are keyed by fingerId, so a finger keeps the same handler from its first
                // frame until it is recycled.
                if (_fingerHandlersByTouchID.TryGetValue(touch.fingerId, out fingerHandler))
                {
                    fingerHandler.HandleTouch(touch);
                }
                else
                {
                    // A new finger takes a pooled handler; Setup makes its first event count as a
                    // start even if Began was missed.
                    fingerHandler = _fingerHandlerStack.Pop();
                    var newID = touch.fingerId;
                    fingerHandler.Setup(newID);
                    _fingerHandlersByTouchID[newID] = fingerHandler;
                    fingerHandler.HandleTouch(touch);
                }
            }
        }

        /// <summary>
        /// Called by a handler on a cancelled touch; frees the finger id and returns the handler to
        /// the pool.
        /// </summary>
        public void RecycleTouchHandler(SingleFingerHandler handler, int id)
        {
            _fingerHandlersByTouchID.Remove(id);
            _fingerHandlerStack.Push(handler);
        }

        /// <summary>
        /// Lets InputController drop its cached reference so the next access builds a new input
        /// source.
        /// </summary>
        public void OnDisable()
        {
            InputController.OnInputLost(this);
        }
    }
}
