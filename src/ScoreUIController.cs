/*
 * Writes score and crystal counts into UI Text fields through set-only properties and briefly
 * shows a "+n" label for crystal gains. ShowCrystalChangePositiveOnly sets the label and starts a
 * countdown that Update runs down each frame, hiding the label when it reaches zero. A new gain
 * during the countdown replaces the text and restarts the full display time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    /// <summary>
    /// Shows score and crystal (gem) count, and briefly a "+n" for crystals gained.
    /// </summary>
    public class ScoreUIController : MonoBehaviour
    {
        public Text ScoreText;
        public Text CrystalsText;
        public Text CrystalChangeText;

        public float CrystalChangeDisplayTime = 1f;

        private float _crystalChangeTimer;

        public int Score
        {
            set { ScoreText.text = value.ToString(); }
        }

        public int Crystals
        {
            set { CrystalsText.text = value.ToString(); }
        }

        /// <summary>
        /// Losses (spending) show nothing.
        /// </summary>
        public void ShowCrystalChangePositiveOnly(int change)
        {
            if (change <= 0)
            {
                return;
            }

            CrystalChangeText.text = "+" + change;
            CrystalChangeText.gameObject.SetActive(true);
            _crystalChangeTimer = CrystalChangeDisplayTime;
        }

        private void Update()
        {
            // Nothing runs while no label is showing. With the default 1 second, the label hides
            // on the first frame that brings the timer to 0 or below.
            if (_crystalChangeTimer <= 0f)
            {
                return;
            }

            _crystalChangeTimer -= Time.deltaTime;
            if (_crystalChangeTimer <= 0f)
            {
                CrystalChangeText.gameObject.SetActive(false);
            }
        }
    }
}
