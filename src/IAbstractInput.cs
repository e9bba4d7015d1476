using UnityEngine;
using System;

namespace ColonialDefense
{
    /// <summary>
    /// Taps and swipes in world space from the platform's input controller; the int is the finger id.
    /// </summary>
    public interface IAbstractInput
    {
        event Action<Vector2, int> OnTapDown;
        event Action<SwipePoint, SwipePoint, int> OnSwipeMoved;
        event Action<InputSwipe> OnSwipeFinished;
    }
}
