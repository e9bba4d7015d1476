using UnityEngine;
using UnityEngine.UI;
using System;

namespace ColonialDefense
{
    /// <summary>
    /// One page of a level tutorial. LevelTutorial finds it with FindObjectOfType, so it lives on an
    /// active object and only PopupRoot is shown and hidden.
    /// </summary>
    public class TutorialPopup : MonoBehaviour
    {
        public event Action OnClose;

        public GameObject PopupRoot;
        public Text TutorialText;
        public Image TutorialArt;
        public Image TutorialArt2;

        /// <summary>
        /// An image with no art is hidden.
        /// </summary>
        public void Open(string text, Sprite art, Sprite art2)
        {
            PopupRoot.SetActive(true);
            TutorialText.text = text;
            TutorialArt.sprite = art;
            TutorialArt.gameObject.SetActive(art != null);
            TutorialArt2.sprite = art2;
            TutorialArt2.gameObject.SetActive(art2 != null);
        }

        /// <summary>
        /// Called by the close button. Hides before raising OnClose, since a listener may open the
        /// next page at once.
        /// </summary>
        public void Close()
        {
            PopupRoot.SetActive(false);

            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
