// Stand-in for Unity 4's UnityEngine (not the real engine): Physics2D queries, the layer collision matrix and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // s_Ignore[a, b]: layers a and b do not collide (the project's collision matrix).
        private static readonly bool[,] s_Ignore = new bool[32, 32];

        // Trigger pairs that overlapped in the last step, in the order they began.
        private static List<Pair> s_Touching = new List<Pair>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            CheckLayer(layer1);
            CheckLayer(layer2);
            s_Ignore[layer1, layer2] = ignore;
            s_Ignore[layer2, layer1] = ignore;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (Collider2D c in Live(layerMask))
            {
                if (c.GetWorldShape().ContainsPoint(point))
                {
                    return c;
                }
            }
            return null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return Live(layerMask).Where(c => c.GetWorldShape().ContainsPoint(point)).ToArray();
        }

        // The first collider found that touches the circle, or null.
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in Live(layerMask))
            {
                if (c.GetWorldShape().OverlapsCircle(point, radius))
                {
                    return c;
                }
            }
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return OverlapCircleAll(point, radius, DefaultRaycastLayers);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Live(layerMask).Where(c => c.GetWorldShape().OverlapsCircle(point, radius)).ToArray();
        }

        // Every collider the segment touches, nearest to start first.
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
        {
            float length = (end - start).magnitude;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live(layerMask))
            {
                float fraction;
                Vector2 normal;
                if (c.GetWorldShape().IntersectSegment(start, end, out fraction, out normal))
                {
                    Vector2 point = start + (end - start) * fraction;
                    hits.Add(new RaycastHit2D(c, point, normal, fraction * length, fraction));
                }
            }
            return hits.OrderBy(h => h.fraction).ToArray();
        }

        // Driver (engine frame loop, once per frame before Update): finds the trigger pairs that began
        // or stopped touching since the last step and sends OnTriggerEnter2D / OnTriggerExit2D to both
        // objects. A pair counts when at least one collider is a trigger, they are on different objects
        // (and not on one Rigidbody2D), and the collision matrix lets their layers collide.
        // A pair whose collider is gone (destroyed, inactive, disabled) is dropped without a message.
        internal static void Step()
        {
            Collider2D[] all = Object.FindObjectsOfType<Collider2D>();
            int n = all.Length;
            Shape2D[] shapes = new Shape2D[n];
            Rigidbody2D[] bodies = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = all[i].GetWorldShape();
                bodies[i] = all[i].attachedRigidbody;
            }

            List<Pair> current = new List<Pair>();
            HashSet<Pair> currentSet = new HashSet<Pair>();
            for (int i = 0; i < n; i++)
            {
                Collider2D a = all[i];
                for (int j = i + 1; j < n; j++)
                {
                    Collider2D b = all[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    GameObject ga = a.gameObject;
                    GameObject gb = b.gameObject;
                    if (ReferenceEquals(ga, gb))
                    {
                        continue;
                    }
                    if (!ReferenceEquals(bodies[i], null) && ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    if (s_Ignore[ga.layer & 31, gb.layer & 31])
                    {
                        continue;
                    }
                    if (shapes[i].Overlaps(shapes[j]))
                    {
                        Pair p = new Pair(a, b);
                        if (currentSet.Add(p))
                        {
                            current.Add(p);
                        }
                    }
                }
            }

            HashSet<Pair> previousSet = new HashSet<Pair>(s_Touching);
            List<Pair> ended = s_Touching.Where(p => !currentSet.Contains(p)).ToList();
            List<Pair> started = current.Where(p => !previousSet.Contains(p)).ToList();

            // Pairs begun earlier keep their place; new ones follow.
            List<Pair> kept = s_Touching.Where(p => currentSet.Contains(p)).ToList();
            kept.AddRange(started);
            s_Touching = kept;

            foreach (Pair p in ended)
            {
                Send(p.A, p.B, "OnTriggerExit2D");
            }
            foreach (Pair p in started)
            {
                Send(p.A, p.B, "OnTriggerEnter2D");
            }
        }

        // Driver: forgets which trigger pairs are touching (the collision matrix stays).
        internal static void Reset()
        {
            s_Touching = new List<Pair>();
        }

        private static void Send(Collider2D a, Collider2D b, string message)
        {
            if (!IsLive(a) || !IsLive(b))
            {
                return;
            }
            a.gameObject.SendMessage(message, b);
            if (!IsLive(a) || !IsLive(b))
            {
                return;
            }
            b.gameObject.SendMessage(message, a);
        }

        private static bool IsLive(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        private static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if ((layerMask & (1 << (c.gameObject.layer & 31))) != 0)
                {
                    yield return c;
                }
            }
        }

        private static void CheckLayer(int layer)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException("layer", "Layer index must be 0..31");
            }
        }

        // An unordered pair of colliders, compared by reference.
        private sealed class Pair : IEquatable<Pair>
        {
            public readonly Collider2D A;
            public readonly Collider2D B;

            public Pair(Collider2D a, Collider2D b)
            {
                A = a;
                B = b;
            }

            public bool Equals(Pair other)
            {
                return other != null
                    && ((ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B))
                        || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A)));
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as Pair);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
            }
        }
    }
}
