/*
 * Records one stroke as a list of points spaced at least 0.2 units apart, and on finishing
 * computes an axis-aligned box around them. Callers Reset, call StartSwipe with the first point,
 * feed positions through TryAddPoint, then call FinishSwipe; IsValid becomes true only when at
 * least two points were kept.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ColonialDefense
{
    public class InputSwipe
    {
        /// <summary>
        /// Minimum distance between consecutive kept points; for example, a move of 0.1 from the
        /// last point is rejected.
        /// </summary>
        private const float _swipeSegmentMin = 0.2f;
        public List<SwipePoint> Points;

        public Bounds SwipeBounds;

        public bool IsValid;

        public InputSwipe()
        {
            IsValid = false;
            Points = new List<SwipePoint>();
        }

        private Vector2 LastPointPos
        {
            get
            {
                return Points[Points.Count - 1].Point;
            }
        }

        public SwipePoint FirstPoint
        {
            get {return Points[0];}
        }

        public SwipePoint LastPoint
        {
            get { return Points[Points.Count - 1]; }
        }

        /// <summary>
        /// Needs at least two points, which holds right after a successful TryAddPoint that follows
        /// StartSwipe.
        /// </summary>
        public SwipePoint SecLastPoint
        {
            get { return Points[Points.Count - 2]; }
        }

        public void Reset()
        {
            IsValid = false;
            Points.Clear();
        }

        public void StartSwipe(Vector2 point)
        {
            Points.Add(new SwipePoint() { Point = point });
        }

        public bool TryAddPoint(Vector2 point)
        {
            if (Points.Count == 0)
            {
                Points.Add(new SwipePoint() { Point = point });
                return true;
            }

            // Distance is measured from the last kept point, not the last sample, so slow drags
            // still add a point once they cover 0.2 in total.
            if (Vector2.Distance(LastPointPos, point) < _swipeSegmentMin)
            {
                return false;
            }

            Points.Add(new SwipePoint() { Point = point });
            return true;
        }

        public void FinishSwipe()
        {
            // With fewer than two points, IsValid stays false and SwipeBounds keeps its previous
            // value, since Reset does not clear it.
            if (Points.Count < 2)
            {
                return;
            }
            
            // Starts as a zero-size box at the first point, so Encapsulate grows it to exactly the
            // points' extent.
            SwipeBounds = new Bounds(Points[0].Point.ToV3(), Vector3.zero);
            foreach(var p in Points)
            {
                ExpandBoundsByPoint(p);
            }

            IsValid = true;
        }

        private void ExpandBoundsByPoint(SwipePoint point)
        {
            SwipeBounds.Encapsulate(point.Point.ToV3());
        }
    }
}
