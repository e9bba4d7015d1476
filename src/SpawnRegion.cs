/*
 * Picks a spawn position on the straight line between two marker objects.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class SpawnRegion : MonoBehaviour
    {
        public Vector3 GetRandomPointInRegion()
        {
            // The point is uniform along the segment, and a draw of 0.5 gives the midpoint.
            return Vector3.Lerp(ExtentStart.transform.position, ExtentStop.transform.position, Random.Range(0f, 1f));
        }

        public GameObject ExtentStart;
        public GameObject ExtentStop;
    }
}
