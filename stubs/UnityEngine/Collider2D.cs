// Stand-in for Unity 4's UnityEngine (not the real engine): Collider2D, CircleCollider2D and BoxCollider2D with their world shapes.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Collider2D, this stub has no sharedMaterial, so a PhysicsMaterial2D cannot be
    /// assigned to set friction or bounciness on these colliders.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        // Shape centre in the object's local space (Unity 4 called it center on each shape).
        public Vector2 offset;

        // The Rigidbody2D on this object or the nearest parent that has one.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        internal virtual Shape2D GetWorldShape()
        {
            return Shape2D.Circle(WorldCenter(), 0f);
        }

        // transform.position plus the offset carried through the object's scale and rotation.
        internal Vector2 WorldCenter()
        {
            Transform t = transform;
            Vector3 scaled = Vector3.Scale(new Vector3(offset.x, offset.y, 0f), t.lossyScale);
            Vector3 world = t.position + t.rotation * scaled;
            return new Vector2(world.x, world.y);
        }

        // The object's x axis as seen in the xy plane.
        internal Vector2 WorldAxisX()
        {
            Quaternion r = transform.rotation;
            Vector3 right = r * Vector3.right;
            Vector2 axis = new Vector2(right.x, right.y);
            if (axis.sqrMagnitude > 1E-8f)
            {
                return axis.normalized;
            }
            Vector3 up = r * Vector3.up;
            Vector2 upAxis = new Vector2(up.x, up.y);
            if (upAxis.sqrMagnitude > 1E-8f)
            {
                upAxis.Normalize();
                return new Vector2(upAxis.y, -upAxis.x);
            }
            return new Vector2(1f, 0f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D GetWorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Shape2D.Circle(WorldCenter(), Math.Abs(radius) * scale);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape2D GetWorldShape()
        {
            Vector3 s = transform.lossyScale;
            Vector2 half = new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f);
            return Shape2D.Box(WorldCenter(), WorldAxisX(), half);
        }
    }

    // A collider's shape in the world's xy plane: a circle or a rotated box.
    internal struct Shape2D
    {
        public bool IsCircle;
        public Vector2 Center;
        public float Radius;
        public Vector2 AxisX;
        public Vector2 AxisY;
        public Vector2 Half;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            Shape2D s = new Shape2D();
            s.IsCircle = true;
            s.Center = center;
            s.Radius = radius;
            return s;
        }

        public static Shape2D Box(Vector2 center, Vector2 axisX, Vector2 half)
        {
            Shape2D s = new Shape2D();
            s.IsCircle = false;
            s.Center = center;
            s.AxisX = axisX;
            s.AxisY = new Vector2(-axisX.y, axisX.x);
            s.Half = half;
            return s;
        }

        private Vector2 ToLocal(Vector2 p)
        {
            Vector2 d = p - Center;
            return new Vector2(Vector2.Dot(d, AxisX), Vector2.Dot(d, AxisY));
        }

        public bool ContainsPoint(Vector2 p)
        {
            if (IsCircle)
            {
                return (p - Center).sqrMagnitude <= Radius * Radius;
            }
            Vector2 l = ToLocal(p);
            return Math.Abs(l.x) <= Half.x && Math.Abs(l.y) <= Half.y;
        }

        public bool OverlapsCircle(Vector2 c, float r)
        {
            if (IsCircle)
            {
                float sum = Radius + r;
                return (c - Center).sqrMagnitude <= sum * sum;
            }
            Vector2 l = ToLocal(c);
            Vector2 closest = new Vector2(Mathf.Clamp(l.x, -Half.x, Half.x), Mathf.Clamp(l.y, -Half.y, Half.y));
            return (l - closest).sqrMagnitude <= r * r;
        }

        public bool Overlaps(Shape2D other)
        {
            if (other.IsCircle)
            {
                return OverlapsCircle(other.Center, other.Radius);
            }
            if (IsCircle)
            {
                return other.OverlapsCircle(Center, Radius);
            }
            // Separating axis test over the four box axes.
            return !Separated(this, other, AxisX) && !Separated(this, other, AxisY)
                && !Separated(this, other, other.AxisX) && !Separated(this, other, other.AxisY);
        }

        private static bool Separated(Shape2D a, Shape2D b, Vector2 axis)
        {
            float ra = a.Half.x * Math.Abs(Vector2.Dot(a.AxisX, axis)) + a.Half.y * Math.Abs(Vector2.Dot(a.AxisY, axis));
            float rb = b.Half.x * Math.Abs(Vector2.Dot(b.AxisX, axis)) + b.Half.y * Math.Abs(Vector2.Dot(b.AxisY, axis));
            float dist = Math.Abs(Vector2.Dot(b.Center - a.Center, axis));
            return dist > ra + rb;
        }

        // Where the segment from a to b first touches the shape, as a fraction of the segment.
        // A segment that starts inside hits at fraction 0.
        public bool IntersectSegment(Vector2 a, Vector2 b, out float fraction, out Vector2 normal)
        {
            fraction = 0f;
            Vector2 d = b - a;
            normal = -d.normalized;
            if (ContainsPoint(a))
            {
                return true;
            }
            if (d.sqrMagnitude == 0f)
            {
                return false;
            }
            if (IsCircle)
            {
                Vector2 f = a - Center;
                float qa = Vector2.Dot(d, d);
                float qb = 2f * Vector2.Dot(f, d);
                float qc = Vector2.Dot(f, f) - Radius * Radius;
                float disc = qb * qb - 4f * qa * qc;
                if (disc < 0f)
                {
                    return false;
                }
                float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                if (t < 0f || t > 1f)
                {
                    return false;
                }
                fraction = t;
                normal = (a + d * t - Center).normalized;
                return true;
            }
            Vector2 la = ToLocal(a);
            Vector2 ld = new Vector2(Vector2.Dot(d, AxisX), Vector2.Dot(d, AxisY));
            float tMin = 0f;
            float tMax = 1f;
            Vector2 localNormal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float start = axis == 0 ? la.x : la.y;
                float dir = axis == 0 ? ld.x : ld.y;
                float half = axis == 0 ? Half.x : Half.y;
                if (Math.Abs(dir) < 1E-12f)
                {
                    if (Math.Abs(start) > half)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half - start) / dir;
                float t2 = (half - start) / dir;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    localNormal = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign);
                }
                if (t2 < tMax)
                {
                    tMax = t2;
                }
                if (tMin > tMax)
                {
                    return false;
                }
            }
            fraction = tMin;
            normal = AxisX * localNormal.x + AxisY * localNormal.y;
            return true;
        }
    }
}
