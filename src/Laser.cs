/*
 * Puts the laser's trail renderer on the "Game" sorting layer when the object starts.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class Laser : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            TrailRenderer trail = GetComponent<TrailRenderer>();
            trail.sortingLayerName = "Game";
        }
    }
}
