using UnityEngine;

namespace ColonialDefense
{
    /// <summary>
    /// One world-space point of a swipe.
    /// </summary>
    public class SwipePoint
    {
        public Vector2 Point { get; set; }
    }
}
