/*
 * Shows a tutorial card by scaling its root up on unscaled time and pausing the game once it is
 * fully shown; Close hides it and unpauses.
 */
using UnityEngine;
using System.Collections;

namespace ColonialDefense
{
    public class WalkthoughTutorialCard : MonoBehaviour
    {
        public Transform RootObject;
        public string TutorialID;

        public WalkthoughTutorialCard Open()
        {
            this.RootObject.gameObject.SetActive(true);
            StartCoroutine(OpenAnim());
            return this;
        }

        public void Close()
        {
            this.RootObject.gameObject.SetActive(false);
            PuaseManager.UnPauseGame();
        }

        IEnumerator OpenAnim()
        {
            this.RootObject.gameObject.SetActive(true);
            // Real time is used so the animation still runs while the game is paused; the scale
            // goes from 0 to about 1 over half a second.
            float tStart = Time.realtimeSinceStartup;
            float t = 0.0f;
            while (t < 0.5f)
            {
                t = Time.realtimeSinceStartup - tStart;
                RootObject.localScale = new Vector3(t * 2, t * 2, t * 2);
                yield return null;
            }
            RootObject.localScale = Vector3.one;
            PuaseManager.PauseGame();
        }
    }
}
