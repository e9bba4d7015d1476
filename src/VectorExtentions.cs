/*
 * Converts between 2D and 3D vectors: ToV3 sets z to 0 and ToV2 drops z.
 */
using UnityEngine;

namespace ColonialDefense
{
    public static class VectorExtentions
    {
        public static Vector3 ToV3(this Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public static Vector2 ToV2(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }
}
