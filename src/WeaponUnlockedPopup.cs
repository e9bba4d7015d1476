using UnityEngine;
using UnityEngine.UI;
using System;

namespace ColonialDefense
{
    /// <summary>
    /// Shows a newly unlocked weapon, or a combo with both of its parts. The scene holds two: the
    /// single form leaves WeaponImage2 unset (GameController picks it by that), the combo form sets it
    /// and is WeaponManager.ComboTutorial.
    /// </summary>
    public class WeaponUnlockedPopup : MonoBehaviour
    {
        public event Action OnPopupOpen;
        public event Action OnPopupClosed;

        public GameObject PopupRoot;
        public Text NameText;
        public Text DescriptionText;
        public Image WeaponImage;
        public Image WeaponImage2;

        public void Show(string name, string description, Sprite sprite)
        {
            // GameController falls back to the combo form when no single form exists.
            if (WeaponImage2 != null)
            {
                WeaponImage2.gameObject.SetActive(false);
            }

            Open(name, description, sprite);
        }

        public void ShowCombo(string name, string description, Sprite spriteA, Sprite spriteB)
        {
            WeaponImage2.sprite = spriteB;
            WeaponImage2.gameObject.SetActive(true);

            Open(name, description, spriteA);
        }

        /// <summary>
        /// Called by the popup's close button.
        /// </summary>
        public void Close()
        {
            PopupRoot.SetActive(false);

            if (OnPopupClosed != null)
            {
                OnPopupClosed();
            }
        }

        private void Open(string name, string description, Sprite sprite)
        {
            NameText.text = name;
            DescriptionText.text = description;
            WeaponImage.sprite = sprite;
            PopupRoot.SetActive(true);

            if (OnPopupOpen != null)
            {
                OnPopupOpen();
            }
        }
    }
}
