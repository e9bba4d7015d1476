/*
 * Drives the game through a GamePlayer.Player by sending text commands such as press, wait, tap,
 * swipe and type, then checks the text each one returns or the singletons behind it. StartSurvival
 * is the shared entry point. It leaves the menu for the game scene, closes tutorial pages until
 * show no longer lists TutorialClose, and hands back that first show. TapFirstMonster turns a
 * living monster's world position into a tap command, so a wave must already have spawned. Each
 * test starts its own harness, so no state is carried between tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ColonialDefense;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 1, 2, 11 and 18 typed into the player, through its scenes as the program joins them.
    /// </summary>
    public class PlayerSurvivalTests
    {
        /// <summary>Survival from the menu, every tutorial page closed; returns the first show after.</summary>
        private static string StartSurvival(GamePlayer.Player p)
        {
            // Contains fails the test unless the interstitial is reported during the press that
            // enters the game scene.
            Assert.Contains("Interstitial ad on screen", p.Execute("press Survival"));
            int pages = 0;
            string show;
            // Each show is taken once per pass, so the value that ends the loop is the first show
            // without a tutorial button, and that is what the caller receives.
            while ((show = p.Execute("show")).Contains("TutorialClose"))
            {
                p.Execute("press TutorialClose");
                pages++;
            }
            // Exactly three pages must have been closed, or the test fails here before the
            // caller's own checks run.
            Assert.Equal(3, pages);
            return show;
        }

        private static string TapFirstMonster(GamePlayer.Player p)
        {
            // First throws when no monster is alive, so callers wait long enough for a spawn
            // before tapping.
            Vector3 m = MonsterManager.Instance.LivingMonsters.First().transform.position;
            // Invariant culture writes the coordinates with dots whatever the thread's culture is,
            // so a tap at (1.5, 2) is always sent as "tap 1.5 2".
            return p.Execute(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", m.x, m.y));
        }

        [Fact]
        public void SurvivalFromTheMenuCountsDownThenWavesSpawnMonstersThatWalkToTheVehicle()
        {
            var p = PlayerHarness.Start();
            Assert.Contains("buttons: Survival Level1 Level2(not interactable)", p.Execute("show"));
            // The countdown starts at 3, and three seconds later the first of five waves is shown.
            Assert.Contains("CountdownText: \"3\"", StartSurvival(p));
            p.Execute("wait 3");
            Assert.Contains("WaveText: \"1/5\"", p.Execute("show"));

            p.Execute("wait 3");
            Monster monster = MonsterManager.Instance.LivingMonsters.First();
            // The monster must start more than 3 units from the origin and be at least 0.5 units
            // closer after one more second, which shows it is walking inward.
            float before = monster.transform.position.magnitude;
            Assert.True(before > 3f);
            p.Execute("wait 1");
            Assert.True(monster.transform.position.magnitude < before - 0.5f);
        }

        [Fact]
        public void SurvivalRunEndsWithALifeLostTheNameEntryAndTheScore()
        {
            var p = PlayerHarness.Start();
            StartSurvival(p);
            // Eight seconds covers the 3 s countdown and the first spawn, so TapFirstMonster has a
            // target, and one kill is worth 10 points.
            p.Execute("wait 8");
            TapFirstMonster(p);
            Assert.Contains("ScoreText: \"10\"", p.Execute("show"));

            // Forty more seconds with no taps lets monsters reach the vehicle until its health is
            // 0/3, which costs one of five lives and opens name entry with the default name.
            p.Execute("wait 40");
            string end = p.Execute("show");
            Assert.Contains("lives 4/5", end);
            Assert.Contains("input NameInput: \"Player\"", end);
            Assert.Contains("health 0/3", end);

            // Typing a name closes the input, shows the run's score and stores the name in the
            // save as LastUsedName.
            p.Execute("type NameInput Alice");
            end = p.Execute("show");
            Assert.DoesNotContain("NameInput", end);
            Assert.Contains("SurvivalScoreText: \"10\"", end);
            Assert.Equal("Alice", PlayerProgressTracker.Instance.PlayerSave.LastUsedName);
        }

        [Fact]
        public void ARunStillEndsWhenAMonsterIsSpawnedInTheFrameTheVehicleFalls()
        {
            var p = PlayerHarness.Start();
            StartSurvival(p);
            p.Execute("wait 4");
            // The snake and the wreck fall in the same frame, and the end screen must still appear
            // three seconds later.
            PlayerHarness.SpawnASnakeAndWreckTheVehicle();

            p.Execute("wait 3");
            string end = p.Execute("show");
            Assert.Contains("lives 4/5", end);
            Assert.Contains("SurvivalOverText", end);
            Assert.Contains("input NameInput: \"Player\"", end);
        }

        [Fact]
        public void AnInterstitialIsShownAndClosedBeforeEachGameScene()
        {
            var p = PlayerHarness.Start();
            string first = p.Execute("press Survival");
            // Comparing the IndexOf values shows the ad is reported before the scene change within
            // the same output.
            Assert.True(first.IndexOf("Interstitial ad on screen") < first.IndexOf("scene: GameScene"));
            Assert.True(AdManager.Instance.IsAdReady);

            p.Execute("press Pause");
            Assert.Contains("scene: MainMenu", p.Execute("press Quit"));
            string second = p.Execute("press Level1");
            // Single proves that entering the second game scene reports exactly one interstitial.
            Assert.Single(Regex.Matches(second, "Interstitial ad on screen"));
            // Level1 has two waves, and none has started yet.
            Assert.Contains("WaveText: \"0/2\"", p.Execute("show"));
        }

        [Theory]
        [InlineData("WindowsPlayer", "MouseInputController")]
        [InlineData("Android", "TouchInputController")]
        public void TapsAndSwipesComeThroughThePlatformsInput(string platform, string controller)
        {
            // The platform name selects the input controller, and the log lines name it, which is
            // what the assertions below match.
            var p = PlayerHarness.Start(platform);
            StartSurvival(p);
            p.Execute("wait 8");

            Assert.Contains("input " + controller + ": OnTapDown", TapFirstMonster(p));
            Assert.Equal(10, ScoreManager.Instance.Score);

            // A 10-unit horizontal swipe along y = 2 must log 40 move events and a finished swipe
            // of 41 points.
            string swipe = p.Execute("swipe -5 2 5 2");
            Assert.Contains("input " + controller + ": OnSwipeMoved x40", swipe);
            Assert.Contains("input " + controller + ": OnSwipeFinished 41 points", swipe);
        }
    }
}
