/*
 * Drives InputSwipe the way a touch would. StartSwipe sets the first point, TryAddPoint keeps a
 * point only when it lies far enough from the last kept one, and FinishSwipe then settles IsValid
 * and SwipeBounds from the kept points.
 */
using ColonialDefense;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A touch that never moves far enough stays a tap; a longer one becomes a swipe with bounds.
    /// </summary>
    public class InputSwipeTests
    {
        [Fact]
        public void ATouchWithoutMovementIsNoSwipe()
        {
            var swipe = new InputSwipe();
            swipe.StartSwipe(new Vector2(1f, 1f));

            // A move of 0.1 is refused, so only the start point stays and the swipe is invalid.
            Assert.False(swipe.TryAddPoint(new Vector2(1.1f, 1f)));
            swipe.FinishSwipe();

            Assert.False(swipe.IsValid);
            Assert.Single(swipe.Points);
        }

        [Fact]
        public void ASwipeKeepsSpacedPointsAndBoundsThem()
        {
            var swipe = new InputSwipe();
            swipe.StartSwipe(new Vector2(0f, 0f));

            Assert.True(swipe.TryAddPoint(new Vector2(1f, 0f)));
            // The point at (1.1, 0) is only 0.1 from the kept (1, 0) and is refused. The point at
            // (2, -1) is about 1.41 away and is kept, which leaves (1, 0) as SecLastPoint.
            Assert.False(swipe.TryAddPoint(new Vector2(1.1f, 0f)));
            Assert.True(swipe.TryAddPoint(new Vector2(2f, -1f)));
            swipe.FinishSwipe();

            Assert.True(swipe.IsValid);
            Assert.Equal(3, swipe.Points.Count);
            Assert.Equal(new Vector2(1f, 0f), swipe.SecLastPoint.Point);
            // The bounds span the kept points (0,0), (1,0) and (2,-1): x runs from 0 to 2 and y
            // from -1 to 0.
            Assert.Equal(new Vector3(0f, -1f, 0f), swipe.SwipeBounds.min);
            Assert.Equal(new Vector3(2f, 0f, 0f), swipe.SwipeBounds.max);
        }
    }
}
