/*
 * Holds one shared, writable tap range setting, MaxTapRange, defaulting to 0.5.
 */
using UnityEngine;

namespace ColonialDefense
{
    public static class InputSettings
    {
        public static float MaxTapRange = 0.5f;
    }
}
