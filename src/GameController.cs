/*
 * Keeps one game session alive across scene loads: it stores the chosen mode, Journey or Survival,
 * and the journey level number, rebuilds the level each time GameScene loads, and sends the
 * outcome to the end-of-level screen. After a load, OnLevelWasLoaded finds the scene objects again
 * and may show an ad first; PostAdOnLevelLoad then instantiates the level, wires vehicle and
 * countdown callbacks, and either runs a one-time tutorial or starts the countdown. The end of the
 * countdown starts the level and the play timer; a vehicle's destruction leads to OnLose, while
 * OnWavesOverAndMonstersDead handles completion, unlocks and scores. Survival endings pass through
 * name entry and a leaderboard check. Callers pick a mode with the Start methods before loading a
 * scene, because setup reads GameMode at load time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ColonialDefense
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first controller to wake; later duplicates destroy themselves and
        /// leave it unchanged.
        /// </summary>
        public static GameController Instance
        {
            get;
            private set;
        }

        #region Level Setup

        public GameObject SurvivalPrefab;

        public GameObject SurvivalTutorial;

        /// <summary>
        /// One entry is picked at random for each survival run.
        /// </summary>
        public Background[] SurvivalBackgrounds;

        /// <summary>
        /// Level prefabs named "Level" plus a number; Start sorts them numerically and replaces
        /// them with persistent copies, which the journey level number indexes from 1.
        /// </summary>
        public GameObject[] JournyLevels;

        public FullscreenEffect FadeIn;

        #endregion

        /// <summary>
        /// Set to Playing once a level is built and to Losing on the first vehicle loss, which
        /// keeps the loss sequence from running twice.
        /// </summary>
        private EGameState _state;

        private Countdown _countdown;

        private LevelController _levelController;

        private EndOfLevelScreenController _endOfLevelScreen;

        private WeaponUnlockedPopup _weaponPopup;

        public EGameMode GameMode
        {
            get;
            private set;
        }

        public float ElapsedGameTime
        {
            get;
            private set;
        }

        private Level _currentLevel;

        private Level _levelToSwitchTo;

        /// <summary>
        /// One-based journey level number, so level 1 uses JournyLevels[0]; StartSurvival sets it
        /// to -1.
        /// </summary>
        private int _currentJourneyLevel;

        /// <summary>
        /// Polled each frame by GameplayTimer; setting it true ends the timer loop.
        /// </summary>
        private bool _stopGameTimer;

        public Assets.Code.Utilities.SurvivalFromCVS SurvivalWebLoader;

        #region Scene Switching
        /// <summary>
        /// Only records the mode and level; the level is built when a later scene load reaches
        /// PostAdOnLevelLoad.
        /// </summary>
        public void StartJournyLevel(int level)
        {
            GameMode = EGameMode.Journey;
            _currentJourneyLevel = level;
        }

        public void StartSurvival()
        {
            GameMode = EGameMode.Survival;
            _currentJourneyLevel = -1;
        }

        /// <summary>
        /// Example: with ten levels, finishing level 10 moves to 11, which exceeds the length, so
        /// the main menu loads; from level 9 it moves to 10 and GameScene reloads.
        /// </summary>
        public void StartNextJourney()
        {
            GameMode = EGameMode.Journey;
            _currentJourneyLevel++;
            if (_currentJourneyLevel > JournyLevels.Length)
            {
                Application.LoadLevel("MainMenu");
            }
            else
            {
                Application.LoadLevel("GameScene");
            }
        }

        /// <summary>
        /// Mode and level number live on this persistent object, so reloading GameScene rebuilds
        /// the same level.
        /// </summary>
        public void RestartCurrentLevel()
        {
            Application.LoadLevel("GameScene");
        }
        #endregion

        private void Awake()
        {
            // A second controller, such as one placed in a reloaded scene, destroys itself so the
            // first keeps running.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }
        private void Start()
        {
            // Only the registered instance performs the one-time setup below.
            if (Instance != this)
            {
                return;
            }

            // Sort Gameplay levels
            JournyLevels = JournyLevels.OrderBy(w => int.Parse(w.name.Replace("Level", string.Empty))).ToArray();
            // The sort above needs every name to be "Level" followed by an integer, or int.Parse
            // throws; sorting by number puts Level10 after Level9. Each prefab is then copied and
            // parented to this object so the copies persist with it.
            var levelCopies = new List<GameObject>();
            foreach (var level in JournyLevels)
            {
                var instance = Instantiate(level) as GameObject;
                levelCopies.Add(instance);
                instance.transform.parent = transform;
            }

            JournyLevels = levelCopies.ToArray();

            if (SurvivalWebLoader != null)
            {
                SurvivalWebLoader.UpdateLevelsFromInternet();
                // The journey copies reach the loader three seconds later through
                // DelayedLevelUpdate.
                StartCoroutine(DelayedLevelUpdate());
            }

            GameMode = EGameMode.None;

            // Keeps the controller and its child level copies alive across scene loads.
            DontDestroyOnLoad(gameObject);

            StartSurvival();

            // Runs the scene-load setup for the starting scene, since Unity calls OnLevelWasLoaded
            // only for later loads.
            OnLevelWasLoaded(0);
        }

        /// <summary>
        /// Waits three seconds, then gives the persistent journey level copies to the loader's
        /// UpdateJourneyFromLocal.
        /// </summary>
        IEnumerator DelayedLevelUpdate()
        {
            yield return new WaitForSeconds(3f);

            SurvivalWebLoader.UpdateJourneyFromLocal(JournyLevels);
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Unity calls this after each scene load; it resets per-scene state, then builds the level
        /// directly or after an ad.
        /// </summary>
        private void OnLevelWasLoaded(int levelNumber)
        {
			if (Instance != this)
			{
                return;
			}

			// Clears the static level reference left over from the previous scene.
			Level.Instance = null;

            ElapsedGameTime = 0f;
            // Stops any GameplayTimer still running from the previous level; the timer restarts
            // when the countdown ends.
            _stopGameTimer = true;
            // Objects from the previous scene are gone, so these references are looked up again.
            _countdown = GameObject.FindObjectOfType<Countdown>();
            _levelController = GameObject.FindObjectOfType<LevelController>();
            _endOfLevelScreen = GameObject.FindObjectOfType<EndOfLevelScreenController>();
            
            // In GameScene, with ads removed, setup runs at once; otherwise an ad is shown first and
            // setup waits for it to close.
            if (IAPManager.Instance.NoAds && Application.loadedLevelName == "GameScene")
            {
                PostAdOnLevelLoad();
                return;
            }
            // Only reached without ad removal; if AdManager.Instance is null or the scene is not
            // GameScene, no level setup runs.
            if (Application.loadedLevelName == "GameScene" && AdManager.Instance != null)
            {
                if (AdManager.Instance.IsAdReady)
                {
                    // Setup continues from OnAdClosed once the ad is dismissed.
                    AdManager.Instance.ResetOnAdClosed();
                    AdManager.Instance.OnAdClosedEvent += OnAdClosed;
                    AdManager.Instance.ShowAd();
                }
                else
                {
                    PostAdOnLevelLoad();
                }
            }
        }

        private void OnAdClosed()
        {
            // Requests the next ad before building the level.
            AdManager.Instance.LoadNewAd();
            PostAdOnLevelLoad();
        }

        private void PostAdOnLevelLoad()
        {
            // Takes the first popup without a second weapon image; if none qualifies, _weaponPopup
            // keeps its earlier value.
            var weaponPopups = FindObjectsOfType<WeaponUnlockedPopup>();
            foreach (var weaponPopup in weaponPopups)
            {
                if (weaponPopup.WeaponImage2 == null)
                {
                    _weaponPopup = weaponPopup;
                    break;
                }
            }

            // Falls back to survival when no mode was chosen.
            if (GameMode == EGameMode.None)
            {
                StartSurvival();
            }
            
            var hasLevelController = false;
            switch (GameMode)
            {
                    case EGameMode.Journey:
                    // Example: level 3 instantiates JournyLevels[2].
                    var levelObject = Instantiate(JournyLevels[_currentJourneyLevel - 1]) as GameObject;
                    _currentLevel = levelObject.GetComponent<Level>();
                    var levelController = GameObject.FindObjectOfType<LevelController>();
                    ScoreManager.Instance.BindHalfway(_currentLevel);
                    if (levelController != null)
                    {
                        // Levels 1 to 5 get one vehicle; level 6 and above get two.
                        levelController.SetVehicleCount(_currentJourneyLevel <= 5 ? 1 : 2);
                        hasLevelController = true;
                        levelController.SetBackground(_currentLevel.LevelBackground);                      
                    }
                    break;

                case EGameMode.Survival:
                    GameObject survivalObject = null;
                    if (SurvivalWebLoader != null)
                    {
                        // The loader's level is used when it returns one; otherwise SurvivalPrefab
                        // is instantiated.
                        survivalObject = SurvivalWebLoader.CreateSurvivalFromLocalStore();
                    }

                    if (survivalObject == null)
                    {
                        survivalObject = Instantiate(SurvivalPrefab) as GameObject;
                    }
                    _currentLevel = survivalObject.GetComponent<Level>();
                    var controller = GameObject.FindObjectOfType<LevelController>();
                    if (controller != null)
                    {
                        controller.SetVehicleCount(1);
                        hasLevelController = true;
                        // The int overload of Random.Range excludes its maximum, so the index runs
                        // from 0 to Length - 1.
                        controller.SetBackground(SurvivalBackgrounds[UnityEngine.Random.Range(0, SurvivalBackgrounds.Length)]);
                    }
                    break;
            }

            // Without a Level component or a LevelController nothing is wired, so neither the
            // countdown nor the fade-in starts.
            if (_currentLevel == null || !hasLevelController)
            {
                return;
            }
            // Playing is set before the countdown, so losing a vehicle during the countdown
            // already ends the game.
            _state = EGameState.Playing;
            SetupCallbacks();
            SetupLevel();

            if (GameMode == EGameMode.Journey)
            {
                var save = PlayerProgressTracker.Instance.PlayerSave;
                // The first-level tutorial is created whenever the save flag is unset; this method
                // does not set that flag.
                if (!save.HasCompletedFirstLevelTutorial)
                {
                    var tutorialObject = new GameObject("flt", typeof(FirstLevelTutorialController));
                    var tutorialController = tutorialObject.GetComponent<FirstLevelTutorialController>();
                    tutorialController.Setup();
                }

                // Each level's tutorial shows once: its number is saved before the tutorial
                // appears, and the countdown waits for the tutorial's finish event rather than
                // starting below.
                if (_currentLevel.TutorialPrefab != null && !save.TutorialsSeen.Contains(_currentJourneyLevel))
                {
                    save.TutorialsSeen.Add(_currentJourneyLevel);
                    PlayerProgressTracker.Instance.SaveAllData();

                    var tutInstance = Instantiate(_currentLevel.TutorialPrefab.gameObject) as GameObject;
                    var tut = tutInstance.GetComponent<LevelTutorial>();
                    tut.OnTutorialFinished += () =>
                    {
                        if (_countdown != null)
                        {
                            _countdown.StartCountdown();
                        }
                    };

                    FadeIn.Play();

                    return;
                }
            } 
            else if (GameMode == EGameMode.Survival)
            {
                var save = PlayerProgressTracker.Instance.PlayerSave;
                // The survival tutorial follows the same show-once, countdown-after-finish
                // pattern, keyed on a single save flag.
                if (!save.HasSeenSurvivalTutorial)
                {
                    save.HasSeenSurvivalTutorial = true;
                    PlayerProgressTracker.Instance.SaveAllData();

                    var tutInstance = Instantiate(SurvivalTutorial.gameObject) as GameObject;
                    var tut = tutInstance.GetComponent<LevelTutorial>();
                    tut.OnTutorialFinished += () =>
                    {
                        if (_countdown != null)
                        {
                            _countdown.StartCountdown();
                        }
                    };

                    FadeIn.Play();

                    return;
                }
            }

            // Reached only when no tutorial was shown, so the countdown starts at once.
            FadeIn.Play();

            if (_countdown != null)
            {
                _countdown.StartCountdown();
            }
        }

        /// <summary>
        /// Hooks each vehicle found in the scene to the loss sequence, and the countdown's end to
        /// starting play.
        /// </summary>
        private void SetupCallbacks()
        {
            var vehicles = FindObjectsOfType<Vehicle>();
            foreach (var vehicle in vehicles)
            {
                vehicle.OnDestroy += () =>
                {
                    // With two vehicles, only the first destruction triggers the loss, because the
                    // state then becomes Losing.
                    if (_state != EGameState.Playing)
                    {
                        return;
                    }
                    MonsterManager.Instance.OnGameEnd();
                    _currentLevel.StopLevel();
                    _state = EGameState.Losing;
                    // The loss screen appears 2.5 seconds later.
                    StartCoroutine(ShowLossScreenAfterDelay());
                };
            }

            var countDown = GameObject.FindObjectOfType<Countdown>();
            if (countDown != null)
            {
                countDown.OnCountdownFinished += OnCountdownFinish;
            }
        }

        private void SetupLevel()
        {
        }

        /// <summary>
        /// Starts the level and the play timer once the countdown ends.
        /// </summary>
        private void OnCountdownFinish()
        {
            _state = EGameState.Playing;
            _currentLevel.StartLevel(false);
            StartCoroutine(GameplayTimer());
        }

        /// <summary>
        /// Counts real play time only between countdown end and the win, loss or scene load that
        /// sets the stop flag.
        /// </summary>
        private IEnumerator GameplayTimer()
        {
            ElapsedGameTime = 0f;
            _stopGameTimer = false;
            while(!_stopGameTimer)
            {
                // Time.deltaTime is scaled time, so frames with a time scale of 0 add nothing.
                ElapsedGameTime += Time.deltaTime;
                yield return null;
            }
        }

        private void OnVehicleDestroyed()
        {
        }

        /// <summary>
        /// Waits 2.5 seconds, then shows only the shared end-screen elements.
        /// </summary>
        private IEnumerator ShowScoreScreenAfterDelay()
        {
            yield return new WaitForSeconds(2.5f);
            _endOfLevelScreen.ShowShared();
        }

        private IEnumerator ShowLossScreenAfterDelay()
        {
            yield return new WaitForSeconds(2.5f);
            OnLose();
        }

        /// <summary>
        /// Stops the timer, then shows the journey failure scores or runs the survival ending.
        /// </summary>
        private void OnLose()
        {
            _stopGameTimer = true;
            _endOfLevelScreen.ShowShared();
            switch(GameMode)
            {
                case EGameMode.Journey:
                    var scores = ScoreManager.Instance.EndOfJourneyLevel(_currentJourneyLevel, _currentLevel);
                    _endOfLevelScreen.ShowLevelFailedJourney(scores);
                    break;
                case EGameMode.Survival:
                    OnLoseSurvival();
                    break;
            }
        }

        /// <summary>
        /// Handles a cleared level: in Journey it unlocks the next level, may show a weapon-unlock
        /// popup, then shows scores; Survival ends through the same name-entry path as a loss.
        /// </summary>
        public void OnWavesOverAndMonstersDead()
        {
            _stopGameTimer = true;
            _endOfLevelScreen.ShowShared();

            switch (GameMode)
            {
                case EGameMode.Journey:
                    // The following level's record is unlocked and saved only if it exists and is
                    // still locked; for example, clearing level 4 unlocks record 5.
                    var levelRecord = PlayerProgressTracker.Instance.GetLevelRecord(_currentJourneyLevel + 1);
                    if (levelRecord != null && !levelRecord.IsUnlocked)
                    {
                        levelRecord.IsUnlocked = true;
                        PlayerProgressTracker.Instance.SaveAllData();
                    }

                    var weaponPopups = FindObjectsOfType<WeaponUnlockedPopup>();
                    foreach (var weaponPopup in weaponPopups)
                    {
                        if (weaponPopup.WeaponImage2 == null)
                        {
                            _weaponPopup = weaponPopup;
                            break;
                        }
                    }

                    // Falls back to any popup found when none lacks a second image.
                    if (_weaponPopup == null)
                    {
                        foreach (var weaponPopup in weaponPopups)
                        {
                            _weaponPopup = weaponPopup;
                            break;
                        }
                    }

                    if (_currentLevel.WeaponUnlocked != null)
                    {
                        Debug.Log("Weapon unlock is " + _currentLevel.WeaponUnlocked);
                        var save = PlayerProgressTracker.Instance.PlayerSave;
                        // Unlocks are tracked by the weapon's runtime type, so the popup appears
                        // only the first time that type is earned.
                        if (!save.UnlockedWeaponTypes.Contains(_currentLevel.WeaponUnlocked.GetType()))
                        {
                            if (_weaponPopup != null)
                            {
                                Debug.Log("Weapon popup is OK");
                                // The unlock is saved before the popup shows, and the return below
                                // defers the score screen to OnNewWeaponPopupClosed.
                                save.UnlockedWeaponTypes.Add(_currentLevel.WeaponUnlocked.GetType());
                                PlayerProgressTracker.Instance.SaveAllData();
                                _weaponPopup.OnPopupClosed += OnNewWeaponPopupClosed;
                                _weaponPopup.Show(_currentLevel.WeaponUnlocked.NiceName, _currentLevel.WeaponUnlocked.Discription, _currentLevel.WeaponUnlocked.UISpriteEnabled);
                                return;
                            }
                            // Without a popup the weapon is not recorded, and the score screen
                            // shows directly.
                            Debug.Log("Weapon popup is null");
                        }
                    }
                    else
                    {
                        Debug.Log("Weapon unlock is null");
                    }

                    var scores = ScoreManager.Instance.EndOfJourneyLevel(_currentJourneyLevel, _currentLevel);
                    _endOfLevelScreen.ShowLevelCompleteJourney(scores);
                    break;
                case EGameMode.Survival:
                    OnLoseSurvival();
                    break;
            }
            
        }

        /// <summary>
        /// Shows the journey completion scores once the weapon popup closes.
        /// </summary>
        private void OnNewWeaponPopupClosed()
        {
            var scores = ScoreManager.Instance.EndOfJourneyLevel(_currentJourneyLevel, _currentLevel);
            _endOfLevelScreen.ShowLevelCompleteJourney(scores);
        }

        /// <summary>
        /// Costs a life, then asks for a name prefilled with the last one used; declining shows the
        /// survival results with no new best, and entering a name goes to OnHighScoreNameChanged.
        /// </summary>
        private void OnLoseSurvival()
        {
            LiveTracker.Instance.LoseLife();

            var save = PlayerProgressTracker.Instance.PlayerSave;
            var lastUsedName = save.LastUsedName;

            _endOfLevelScreen.ShowLevelCompleatSurvivalBeforeNameEntry();

            _endOfLevelScreen.OnNameEntered += OnHighScoreNameChanged;
            _endOfLevelScreen.OnNameDeclined += () => { _endOfLevelScreen.ShowLevelCompleteSurvival(false); };

            _endOfLevelScreen.ShowEnterName(lastUsedName);
        }

        private void OnHighScoreNameAccepted()
        {
        }

        /// <summary>
        /// Saves the name if it changed, then decides whether the score is a new best and uploads
        /// it.
        /// </summary>
        private void OnHighScoreNameChanged(string newName)
        {
            var save = PlayerProgressTracker.Instance.PlayerSave;
            if (save.LastUsedName != newName)
            {
                save.LastUsedName = newName;
                PlayerProgressTracker.Instance.SaveAllData();
            }

            // Need to work out if it's superior score than position 9 in the current leaderboard
            var leaderboard = LeaderboardManager.Instance.FetchCurrentLeaderboard();
            bool newBest;
            if (leaderboard != null)
            {
                // Reads the ninth entry's score string, so top9 must hold at least nine entries
                // with numeric scores.
                int lowestScore = int.Parse(leaderboard.top9[8].score);
                newBest = ScoreManager.Instance.Score > lowestScore;

                // A new best must beat both the ninth entry and the player's own best, and only
                // beating the own best uploads. Example: with ninth 500 and own best 700, a score
                // of 650 gives no upload and false, while 800 uploads and gives true; with ninth
                // 900 and own best 400, a score of 600 uploads but gives false.
                int myBest = LeaderboardManager.Instance.MyBestScore;
                if (ScoreManager.Instance.Score > myBest)
                {
                    LeaderboardManager.Instance.UploadNewScoreNew(newName, ScoreManager.Instance.Score);
                    LeaderboardManager.Instance.SetNewHighscoreForPlayer(ScoreManager.Instance.Score);
                }
                else
                {
                    newBest = false;
                }
            }
            else
            {
                // Without a leaderboard, nothing is uploaded and no new best is reported.
                newBest = false;
            }

            _endOfLevelScreen.ShowLevelCompleteSurvival(newBest);
        }

        public void OnWin()
        {
        }
    }
}
