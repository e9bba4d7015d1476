/*
 * Runs a fixed sequence of tutorial popups at level start and keeps weapons locked until the
 * sequence ends. Start finds the popup and the WeaponManager, locks the weapons, and steps a
 * hand-driven iterator, so each popup close advances it one stage. After the last stage it unlocks
 * the weapons and raises OnTutorialFinished. StopTutorial sets a flag and closes the popup, and
 * the next step exits early instead.
 */
using UnityEngine;
using System.Collections;
using System;

namespace ColonialDefense
{
    public class LevelTutorial : MonoBehaviour
    {
        public event Action OnTutorialFinished;

        private IEnumerator _tutorialState;
        private TutorialPopup _popup;
        public Sprite[] TutorialArt;
        public Sprite[] TutorialArt2;
        public string[] TutorialText;
        private bool _hasStopped;

        private void Start()
        {
            _popup = FindObjectOfType<TutorialPopup>();
            // Without a popup the tutorial never starts and the weapons are left as they were.
            if (_popup == null)
            {
                return;
            }
            var weapons = FindObjectOfType<WeaponManager>();
            if (weapons != null)
            {
                weapons.CanUseWeapons = false;
            }

            // The lambda reads the field only when the popup closes, so assigning it on the next
            // line is enough.
            _popup.OnClose += () => _tutorialState.MoveNext();
            _tutorialState = TutorialProcedure();
            _tutorialState.MoveNext();
        }

        public void StopTutorial()
        {
            _hasStopped = true;
            _popup.Close();
        }

        IEnumerator TutorialProcedure()
        {
            int tutorialStage = 0;
            while (tutorialStage < TutorialText.Length)
            {
                if (_hasStopped)
                {
                    yield break;
                }
                // The second art is optional per stage: with 3 texts and 1 second sprite, only
                // stage 0 gets one.
                if (TutorialArt2.Length > tutorialStage)
                {
                    _popup.Open(TutorialText[tutorialStage], TutorialArt[tutorialStage], TutorialArt2[tutorialStage]);
                }
                else
                {
                    _popup.Open(TutorialText[tutorialStage], TutorialArt[tutorialStage], null);
                }
                tutorialStage++;
                yield return null;
            }

            var weapons = FindObjectOfType<WeaponManager>();
            if (weapons != null)
            {
                weapons.CanUseWeapons = true;
            }

            if (OnTutorialFinished != null)
            {
                OnTutorialFinished();
            }
        }
    }
}
