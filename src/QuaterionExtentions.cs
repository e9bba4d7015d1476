using UnityEngine;

namespace ColonialDefense
{
    public static class QuaterionExtentions
    {
        /// <summary>
        /// A random turn about the screen's z axis.
        /// </summary>
        public static Quaternion Random2D()
        {
            return Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        }
    }
}
