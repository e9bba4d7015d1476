using UnityEngine;
using UnityEngine.UI;
using System;

namespace ColonialDefense
{
    /// <summary>
    /// End-of-level screens for both modes. GameController finds it with FindObjectOfType, so it
    /// lives on an active object; every screen is a child panel shown on demand. ShowShared always
    /// comes first, then the screen for the outcome.
    /// </summary>
    public class EndOfLevelScreenController : MonoBehaviour
    {
        public event Action<string> OnNameEntered;
        public event Action OnNameDeclined;

        #region Panels

        /// <summary>
        /// Backdrop behind every end screen.
        /// </summary>
        public GameObject SharedRoot;

        public GameObject LevelCompleteJourneyPanel;
        public GameObject LevelFailedJourneyPanel;

        /// <summary>
        /// Scores of a journey level, shown on both the complete and the failed screen.
        /// </summary>
        public GameObject JourneyScoresPanel;
        public Text BaseScoreText;
        public Text BonusScoreText;
        public Text TotalScoreText;

        public GameObject SurvivalPanel;
        public Text SurvivalScoreText;
        public GameObject NewBestObject;

        public GameObject EnterNamePanel;
        public InputField NameInput;

        #endregion

        private void Start()
        {
            // Ending the edit (the keyboard's done key) submits, as the submit button does.
            NameInput.onEndEdit.AddListener(delegate(string text) { SubmitName(); });
        }

        public void ShowShared()
        {
            SharedRoot.SetActive(true);
        }

        #region Journey

        public void ShowLevelCompleteJourney(HighScoreResults scores)
        {
            ShowJourneyScores(scores);
            LevelCompleteJourneyPanel.SetActive(true);
        }

        public void ShowLevelFailedJourney(HighScoreResults scores)
        {
            ShowJourneyScores(scores);
            LevelFailedJourneyPanel.SetActive(true);
        }

        private void ShowJourneyScores(HighScoreResults scores)
        {
            JourneyScoresPanel.SetActive(true);
            BaseScoreText.text = scores.BaseScore.ToString();
            BonusScoreText.text = scores.BonusScore.ToString();
            TotalScoreText.text = scores.TotalScore.ToString();
        }

        #endregion

        #region Survival

        /// <summary>
        /// Shows the run's score; the name entry opens over it.
        /// </summary>
        public void ShowLevelCompleatSurvivalBeforeNameEntry()
        {
            SurvivalScoreText.text = ScoreManager.Instance.Score.ToString();
            NewBestObject.SetActive(false);
            SurvivalPanel.SetActive(true);
        }

        public void ShowEnterName(string lastUsedName)
        {
            NameInput.text = lastUsedName;
            EnterNamePanel.SetActive(true);
        }

        /// <summary>
        /// Called by the name entry's submit button and when editing ends. Only the first answer
        /// while the name entry is open counts.
        /// </summary>
        public void SubmitName()
        {
            if (!EnterNamePanel.activeSelf)
            {
                return;
            }
            EnterNamePanel.SetActive(false);

            if (OnNameEntered != null)
            {
                OnNameEntered(NameInput.text);
            }
        }

        /// <summary>
        /// Called by the name entry's decline button.
        /// </summary>
        public void DeclineName()
        {
            if (!EnterNamePanel.activeSelf)
            {
                return;
            }
            EnterNamePanel.SetActive(false);

            if (OnNameDeclined != null)
            {
                OnNameDeclined();
            }
        }

        public void ShowLevelCompleteSurvival(bool newBest)
        {
            SurvivalScoreText.text = ScoreManager.Instance.Score.ToString();
            NewBestObject.SetActive(newBest);
            SurvivalPanel.SetActive(true);
        }

        #endregion

        #region Buttons

        public void NextLevel()
        {
            GameController.Instance.StartNextJourney();
        }

        public void Restart()
        {
            GameController.Instance.RestartCurrentLevel();
        }

        public void Menu()
        {
            Application.LoadLevel("MainMenu");
        }

        #endregion
    }
}
