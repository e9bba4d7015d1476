/*
 * Computes the world rectangle the main camera sees from the screen corners. It is returned as a
 * Bounds centred at z 0 with infinite depth, so Contains ignores z; CameraBound gives instances
 * the same value.
 */
using UnityEngine;

namespace ColonialDefense
{
    /// <summary>
    /// The part of the world the main camera shows, unbounded in depth.
    /// </summary>
    public class CameraBounds : MonoBehaviour
    {
        public Bounds CameraBound
        {
            get { return MainCameraBounds; }
        }

        public static Bounds MainCameraBounds
        {
            get
            {
                Camera cam = Camera.main;
                // Camera.main must exist or this throws. With a perspective camera, a screen z of
                // 0 maps every corner to the camera position and the box has zero size.
                Vector3 min = cam.ScreenToWorldPoint(Vector3.zero);
                Vector3 max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
                Vector3 center = (min + max) * 0.5f;
                center.z = 0f;
                return new Bounds(center, new Vector3(max.x - min.x, max.y - min.y, Mathf.Infinity));
            }
        }
    }
}
