/*
 * Counts BodyLifetime down by frame time each frame from Start and destroys its object once it
 * reaches zero; e.g. 1.0 lasts about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class MonsterBody : MonoBehaviour
    {
        
        public float BodyLifetime = 1.0f;
        
        private void Start()
        {
            StartCoroutine(BodyFadeAndRemovalProcedure());
        }

        public IEnumerator BodyFadeAndRemovalProcedure()
        {
            while (BodyLifetime > 0.0f)
            {
                BodyLifetime -= Time.deltaTime;
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
