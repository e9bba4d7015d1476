/*
 * Grows an object from zero up to its starting scale over ExpandTime. A separate timer destroys
 * the object after RemoveDelay, whether or not growth has finished.
 */
using System.Collections;
using UnityEngine;

namespace ColonialDefense
{
    public class MainHazeExpand : MonoBehaviour 
    {
        public float ExpandTime = 1f;
        public float RemoveDelay;

        void Start () 
        {
            StartCoroutine(Expand());
        }
		
        private IEnumerator Expand()
        {
            StartCoroutine(Remove());
            // Only the x scale is read, and all three axes are set from it. For example, with a
            // base of 2 and ExpandTime 1, the scale is 1 at 0.5 s.
            var baseScale = transform.localScale.x;
            float time = 0f;
            while (time < ExpandTime)
            {
                time += Time.deltaTime;
                // The last frame can overshoot, so the final scale may be slightly above the base.
                // For example, at time 1.02 a base of 2 gives 2.04.
                var scale = baseScale*(time/ExpandTime);
                transform.localScale = new Vector3(scale, scale, scale);
                yield return null;
            }
        }
        
        private IEnumerator Remove()
        {
            yield return new WaitForSeconds(RemoveDelay);
            Destroy(gameObject);
        }
    }
}
