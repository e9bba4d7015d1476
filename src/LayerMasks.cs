/*
 * Looks up the bit masks for the Monster, Vehicle, UIBlocking and Pickup layers once, in the
 * static constructor on first access, and exposes them read-only for physics queries.
 */
using UnityEngine;

namespace ColonialDefense
{
    public static class LayerMasks
    {
        static LayerMasks()
        {
            Monster = LayerMask.GetMask("Monster");
            Vehicle = LayerMask.GetMask("Vehicle");
            UI = LayerMask.GetMask("UIBlocking");
            Pickup = LayerMask.GetMask("Pickup");
        }
        public static int Monster
        {
            get; private set;
        }

        public static int Vehicle
        {
            get; private set;
        }

        public static int UI
        {
            get; private set;
        }

        public static int Pickup
        {
            get; private set;
        }
    }
}
