/*
 * Builds the menu scene in code: a camera, the objects that outlive scenes, and a flat canvas of
 * buttons. GameController is wired to the survival loader and to the LevelPrefabs results, so
 * LevelPrefabs.Build must run before this. Each play button tells GameController what to start and
 * then loads GameScene. The leaderboard buttons send requests whose callbacks later write into
 * Text objects made here.
 */
using Assets.Code.Utilities;
using ColonialDefense;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Scene "MainMenu": the persistent objects (GameController with its SurvivalFromCVS and level
    /// prefabs, AdManager, AudioUtilities) and the menu's buttons. The code has no menu script, so
    /// each button makes the one call the code offers for its choice.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>
        /// Key that Player registers and loads first.
        /// </summary>
        public const string Name = "MainMenu";

        public static void Build()
        {
            Settings.CreateCamera();

            // The loader and the controller share one object, and the controller's
            // SurvivalWebLoader points back at that same loader.
            var gcObject = Ui.Node("GameController", null, typeof(GameController), typeof(SurvivalFromCVS));
            var loader = gcObject.GetComponent<SurvivalFromCVS>();
            loader.MonsterPrefabs = MonsterPrefabs.SheetSlots;
            // All six spawn factors are equal at 1.
            loader.MonsterSpawnFactors = new[] { 1f, 1f, 1f, 1f, 1f, 1f };
            loader.EditorJournyUpdate = new GameObject[0];
            loader.SurvivalMusic = Ui.Sound("SurvivalMusic", 120f);

            var gc = gcObject.GetComponent<GameController>();
            gc.SurvivalWebLoader = loader;
            gc.SurvivalPrefab = LevelPrefabs.Survival;
            gc.SurvivalTutorial = LevelPrefabs.SurvivalTutorial;
            gc.SurvivalBackgrounds = LevelPrefabs.Backgrounds;
            gc.JournyLevels = LevelPrefabs.JourneyLevels;
            // Black to clear over one second as each level opens.
            gc.FadeIn = new FullscreenEffect
            {
                Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f),
                Color1 = new Color(0f, 0f, 0f, 1f),
                Color2 = new Color(0f, 0f, 0f, 0f),
                Duration = 1f,
            };

            Ui.Node("AdManager", null, typeof(AdManager));
            var audio = Ui.Node("AudioUtilities", null, typeof(AudioUtilities)).GetComponent<AudioUtilities>();
            audio.BGMSoundtrack = new[] { Ui.Sound("Soundtrack1", 120f), Ui.Sound("Soundtrack2", 120f) };

            var canvas = Ui.Node("Canvas", null, typeof(RectTransform)).transform;
            Ui.Text("Title", canvas, "Main Menu");
            MenuItems.Lives(canvas);
            // The Survival button selects survival on the controller and then loads GameScene.
            // Like the survival Restart button, it carries NeedsLife.
            Ui.Button("Survival", canvas, () =>
            {
                GameController.Instance.StartSurvival();
                Application.LoadLevel(GameScene.Name);
            }).gameObject.AddComponent<NeedsLife>();
            for (int i = 1; i <= LevelPrefabs.JourneyLevels.Length; i++)
            {
                // The copy is needed because a C# for loop shares one variable across iterations;
                // without it every lambda would see the final value, JourneyLevels.Length + 1.
                int level = i;
                var button = Ui.Button("Level" + level, canvas, () =>
                {
                    GameController.Instance.StartJournyLevel(level);
                    Application.LoadLevel(GameScene.Name);
                });
                var record = PlayerProgressTracker.Instance.GetLevelRecord(level);
                // A level with no record counts as locked. The press command then reports "not
                // interactable" for it.
                button.interactable = record != null && record.IsUnlocked;
            }
            MenuItems.Store(canvas);
            MenuItems.Settings(canvas);

            // Leaderboard and my record: the answers (they come a few frames later) fill these texts.
            var ranks = new Text[9];
            for (int i = 0; i < ranks.Length; i++)
            {
                ranks[i] = Ui.Text("Rank" + (i + 1), canvas);
            }
            var myRecord = Ui.Text("MyRecordText", canvas);
            Ui.Button("Leaderboard", canvas, () => LeaderboardManager.Instance.FetchCurrentLeaderboardNew(board =>
            {
                // The loop stops at whichever is shorter. A board with fewer than nine entries
                // overwrites only that many texts, and the rest keep what they held.
                for (int i = 0; i < ranks.Length && i < board.top9.Length; i++)
                {
                    ranks[i].text = (i + 1) + ". " + board.top9[i].name + " " + board.top9[i].score;
                }
            }));
            Ui.Button("MyRecord", canvas, () => LeaderboardManager.Instance.GetMyRecordNew(entry =>
            {
                // A null entry shows "no record".
                myRecord.text = entry == null ? "no record" : "My record: " + entry.name + " " + entry.score;
            }));
        }
    }
}
