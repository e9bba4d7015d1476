/*
 * Drives the in-game pause screen. Setting IsPaused shows or hides the pause menu and click
 * blocker, switches weapon use on any WeaponManager in the scene, and calls PuaseManager to pause
 * or resume. QuitToMenu resumes before loading MainMenu, and OpenSettings and CloseSettings swap
 * the pause menu with the settings menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    public class PauseMenuController : MonoBehaviour
    {
        //
        // Memembers
        //
        public  GameObject PauseMenuRoot = null;
        /// <summary>
        /// These must be assigned in the inspector, because the setter and the settings methods use
        /// them without null checks.
        /// </summary>
        public  GameObject PauseMenuBlocker = null;
        public  GameObject SettingsMenuRoot = null;
        bool _isPaused = false;

        /// <summary>
        /// Write-only property; the current state lives in _isPaused.
        /// </summary>
        public bool IsPaused
        {
            set
            {
                // Setting the same value twice does nothing, so PauseGame or UnPauseGame is not
                // called a second time.
                if (value == _isPaused)
                    return;

                _isPaused = value;

                PauseMenuRoot.SetActive(value);
                
                if (_isPaused)
                {
                    // Draw a blocker so I can catch clicks anywhere on the screen
                    PauseMenuBlocker.SetActive(true);

                    // Disable Weapons
                    WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
                    // FindObjectOfType returns null when no WeaponManager is in the scene, so
                    // weapons are only toggled when one exists.
                    if (weaponManager != null)
                        weaponManager.CanUseWeapons = false;

                    // Stop time
                    PuaseManager.PauseGame();
                }
                else
                {
                    PauseMenuBlocker.SetActive(false);

                    // Enable Weapons
                    WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
                    if (weaponManager != null)
                        weaponManager.CanUseWeapons = true;

                    // Resume time
                    PuaseManager.UnPauseGame();
                }
            }
        }

        public void QuitToMenu()
        {
            // Calls UnPauseGame before leaving the scene, which undoes the PauseGame call that
            // IsPaused made.
            PuaseManager.UnPauseGame();
            Application.LoadLevel("MainMenu");
        }

        public void OpenSettings()
        {
            PauseMenuRoot.SetActive(false);
            SettingsMenuRoot.SetActive(true);
        }

        public void CloseSettings()
        {
            PauseMenuRoot.SetActive(true);
            SettingsMenuRoot.SetActive(false);
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
