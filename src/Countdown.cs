using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace ColonialDefense
{
    /// <summary>
    /// Counts down before a level starts. Lives on an object that stays active (GameController finds
    /// it with FindObjectOfType); only CountdownRoot is shown and hidden.
    /// </summary>
    public class Countdown : MonoBehaviour
    {
        public event Action OnCountdownFinished;

        public GameObject CountdownRoot;
        public Text CountdownText;
        public int CountFrom = 3;

        public void StartCountdown()
        {
            StartCoroutine(CountdownProcedure());
        }

        /// <summary>
        /// Runs in scaled time, so pausing during the countdown holds it too.
        /// </summary>
        private IEnumerator CountdownProcedure()
        {
            CountdownRoot.SetActive(true);
            for (int i = CountFrom; i > 0; i--)
            {
                CountdownText.text = i.ToString();
                yield return new WaitForSeconds(1f);
            }
            CountdownRoot.SetActive(false);

            if (OnCountdownFinished != null)
            {
                OnCountdownFinished();
            }
        }
    }
}
