using UnityEngine;
using System.Collections;

namespace ColonialDefense
{
    /// <summary>
    /// Walkthrough of the first journey level, made by GameController while the save has not
    /// completed it. It finds its card in the scene: the gem card opens at the first gem that drops
    /// and pauses the game until the player closes it; then the walkthrough is saved as completed.
    /// </summary>
    public class FirstLevelTutorialController : MonoBehaviour
    {
        /// <summary>
        /// Saved as an int in PlayerProgress.FirstLevelTutorialState.
        /// </summary>
        public enum FirstLevelTutorialState
        {
            WaitingForGem = 0,
            GemCardOpen = 1,
            Completed = 2,
        }

        private WalkthroughGemCard _gemCard;

        public void Setup()
        {
            _gemCard = FindObjectOfType<WalkthroughGemCard>();

            // A walkthrough left with the card open starts again from the first gem.
            SetState(FirstLevelTutorialState.WaitingForGem);
            ScoreManager.Instance.OnGemDropped += OnGemDropped;
        }

        private void OnGemDropped(GameObject gem)
        {
            ScoreManager.Instance.OnGemDropped -= OnGemDropped;
            StartCoroutine(GemCardProcedure(gem));
        }

        private IEnumerator GemCardProcedure(GameObject gem)
        {
            // The gem moves itself out from under the UI in its Start, a frame after it drops.
            yield return null;

            SetState(FirstLevelTutorialState.GemCardOpen);
            _gemCard.OpenAt(gem.transform.position);

            // Runs every frame even while the card has the game paused.
            while (_gemCard.RootObject.gameObject.activeSelf)
            {
                yield return null;
            }

            var save = PlayerProgressTracker.Instance.PlayerSave;
            save.HasCompletedFirstLevelTutorial = true;
            SetState(FirstLevelTutorialState.Completed);

            Destroy(gameObject);
        }

        private void SetState(FirstLevelTutorialState state)
        {
            PlayerProgressTracker.Instance.PlayerSave.FirstLevelTutorialState = (int)state;
            PlayerProgressTracker.Instance.SaveAllData();
        }
    }
}
