/*
 * Plays whole levels through GamePlayer.Player's text commands ("press", "tap", "wait", "show").
 * It reads results from the returned show text and from the game's singletons. Play advances time
 * in half-second steps, taps visible enemies and closes the gem card until a wanted text appears,
 * and CloseTutorial pages through tutorials to the countdown. PlayerHarness.Start launches the
 * player, and passing the same data folder to a later Start makes it read back what the earlier
 * one saved.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ColonialDefense;
using GamePlayer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Jobs 3, 8, 11, 15 and 17 typed into the player: journey levels, the halfway drop, ads removed, the journey sheet, tutorials.</summary>
    public class JourneyTests
    {
        private static void Tap(GamePlayer.Player p, Vector3 at)
        {
            // The invariant culture keeps the decimal separator a dot on every machine, so the
            // command text never depends on locale.
            p.Execute(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
        }

        /// <summary>
        /// Half a second at a time, tapping every enemy on screen (unless not), closing the gem card
        /// once it has paused the game, until `until` shows up; returns that show.
        /// </summary>
        private static string Play(GamePlayer.Player p, string until, bool tap = true)
        {
            // At most 200 steps of half a second, about 100 seconds of game time. After that it
            // returns the last show, so the caller's assert fails and prints it.
            for (int i = 0; i < 200; i++)
            {
                p.Execute("wait 0.5");
                // The living monsters are copied with ToList and checked against null, because
                // taps kill monsters while this loop runs.
                foreach (var m in MonsterManager.Instance.LivingMonsters.Where(m => tap && m.IsEnemy).ToList())
                {
                    // Only enemies within 8 by 5 of the origin are tapped, so those still off
                    // screen are left alone.
                    if (m != null && Mathf.Abs(m.transform.position.x) < 8f && Mathf.Abs(m.transform.position.y) < 5f)
                    {
                        Tap(p, m.transform.position);
                    }
                }
                string show = p.Execute("show");
                if (show.Contains(until))
                {
                    return show;
                }
                // The extra second lets the card stop time before it is closed. The tutorial test
                // checks this with timeScale 0.
                if (show.Contains("GemCardClose"))
                {
                    p.Execute("wait 1");
                    p.Execute("press GemCardClose");
                }
            }
            return p.Execute("show");
        }

        private static void CloseTutorial(GamePlayer.Player p, int pages)
        {
            for (int i = 0; i < pages; i++)
            {
                // Each page must show TutorialClose, and after the last page the countdown must
                // read 3, so a wrong page count fails here.
                Assert.Contains("TutorialClose", p.Execute("show"));
                p.Execute("press TutorialClose");
            }
            Assert.Contains("CountdownText: \"3\"", p.Execute("show"));
        }

        [Fact]
        public void WinningLevel1UnlocksLevel2ShowsTheNewWeaponOnceThenTheScoresAndLosingLevel2ShowsFailed()
        {
            // A fresh data folder keeps this test's saved progress apart from other tests, and the
            // relaunch at the end reads it back.
            string data = PlayerHarness.NewDataFolder();
            var p = PlayerHarness.Start("Android", data);
            // Level 2 starts locked, so the press reports it as not interactable instead of
            // opening it.
            Assert.Contains("not interactable", p.Execute("press Level2"));
            p.Execute("press Level1");
            CloseTutorial(p, 2);

            // Winning level 1 shows the Bomb's unlock popup before the score screen, and the Bomb
            // is already in the save.
            string won = Play(p, "WeaponUnlockedPopupClose");
            Assert.Contains("NameText: \"Bomb\"", won);
            Assert.DoesNotContain("LevelCompleteText", won);
            Assert.Contains(typeof(BombWeapon), PlayerProgressTracker.Instance.PlayerSave.UnlockedWeaponTypes);
            p.Execute("press WeaponUnlockedPopupClose");
            string scores = p.Execute("show");
            Assert.Contains("LevelCompleteText", scores);
            Assert.Contains("TotalScoreText: \"" + ScoreManager.Instance.Score + "\"", scores);
            // The level record's high score takes the run's score.
            Assert.Equal(ScoreManager.Instance.Score, PlayerProgressTracker.Instance.GetLevelRecord(1).Highscore);

            p.Execute("press NextLevel");
            // Level 2 has two waves, and none has started yet.
            Assert.Contains("WaveText: \"0/2\"", p.Execute("show"));
            // Without taps the enemies win, and the failed screen still shows the run's score.
            string lost = Play(p, "LevelFailedText", false);
            Assert.Contains("TotalScoreText: \"" + ScoreManager.Instance.Score + "\"", lost);
            Assert.Contains("scene: MainMenu", p.Execute("press Menu"));

            // Relaunching on the same folder shows Level2 open and Level3 still locked, so the
            // unlock was written to disk.
            p = PlayerHarness.Start("Android", data);
            Assert.Contains(" Level2 Level3(not interactable)", p.Execute("show"));
        }

        [Fact]
        public void LosingLevel1AfterItsLastWaveWhileAMonsterLivesOnlyFailsAndLeavesLevel2Locked()
        {
            var p = PlayerHarness.Start();
            p.Execute("press Level1");
            CloseTutorial(p, 2);
            // Waiting 19.5 seconds passes level 1's last wave. The harness then spawns a snake and
            // wrecks the vehicle, so the level ends while a monster still lives.
            p.Execute("wait 19.5");
            PlayerHarness.SpawnASnakeAndWreckTheVehicle();

            // The loss shows only the failed text, and even three seconds later no weapon popup
            // follows.
            Assert.Contains("LevelFailedText: \"Level failed\"", Play(p, "LevelFailedText", false));
            p.Execute("wait 3");
            Assert.DoesNotContain("WeaponUnlockedPopup", p.Execute("show"));
            p.Execute("press Menu");
            // Level 2 stays locked after the loss.
            Assert.Contains(" Level2(not interactable)", p.Execute("show"));
        }

        [Fact]
        public void WithAdsRemovedTheLastLevelsNextLevelLeadsBackToTheMenu()
        {
            string data = PlayerHarness.NewDataFolder();
            PlayerHarness.Start("Android", data);
            // The first launch unlocks level 6 and saves it, and the second launch on the same
            // folder reads it back so the menu offers it.
            PlayerProgressTracker.Instance.GetLevelRecord(6).IsUnlocked = true;
            PlayerProgressTracker.Instance.SaveAllData();
            var p = PlayerHarness.Start("Android", data);
            try
            {
                // The recorded NoAds purchase is cleared from the harness's purchase counts in
                // finally, so later tests start unpaid.
                Unibiller.RecordPurchaseForTest("NoAds");
                p.Execute("press Level6");
                // Ends the level at once, as if every wave were over and every monster dead,
                // without playing it.
                GameController.Instance.OnWavesOverAndMonstersDead();
                // With ads removed, NextLevel on level 6 goes back to the menu and logs no error
                // line.
                string menu = p.Execute("press NextLevel");
                Assert.Contains("scene: MainMenu", menu);
                Assert.DoesNotContain("ERROR", menu);
            }
            finally
            {
                PlayerHarness.PurchaseCounts.Clear();
            }
        }

        [Fact]
        public void JourneyLevelsAreRebuiltFromALocalSheetWithWindowsLineEndsAndABlankRow()
        {
            string data = PlayerHarness.NewDataFolder();
            Directory.CreateDirectory(data);
            // Inserts a blank third line into the packaged sheet and rejoins the rows with "\r\n",
            // so the copy in the data folder has Windows line ends.
            var rows = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sheets", "Game Modes Difficulty - Story All.csv")).Split('\n').ToList();
            rows.Insert(2, "");
            File.WriteAllText(Path.Combine(data, "JourneyLevels.csv"), string.Join("\r\n", rows));

            var p = PlayerHarness.Start("Android", data);
            p.Execute("wait 4");
            p.Execute("press Level1");
            CloseTutorial(p, 2);
            p.Execute("wait 3.5");
            Assert.Contains("WaveText: \"1/2\"", p.Execute("show"));
        }

        [Fact]
        public void TheHalfwayDropShowsALockedWeaponAndTappingItUnlocksItsSlot()
        {
            var p = PlayerHarness.Start();
            p.Execute("press Level1");
            CloseTutorial(p, 2);
            // Play stops as soon as a WeaponPickup clone shows up mid-level.
            Play(p, "WeaponPickup(Clone)");
            var pickup = Object.FindObjectOfType<WeaponPickup>();
            // The dropped weapon is not yet unlocked, and its slot still shows the locked sprite.
            Assert.DoesNotContain(pickup.WeaponType, PlayerProgressTracker.Instance.PlayerSave.UnlockedWeaponTypes);
            var slot = Object.FindObjectsOfType<WeaponSlot>().Single(s => s.AssignedWeapon.GetType() == pickup.WeaponType);
            Assert.Same(slot.UISpriteLocked, slot.WeaponIcon.sprite);

            // Tapping the pickup destroys it, which Unity's overloaded == reports as null. The
            // slot then drops its locked sprite.
            Tap(p, pickup.transform.position);
            Assert.True(pickup == null);
            Assert.NotSame(slot.UISpriteLocked, slot.WeaponIcon.sprite);
        }

        [Fact]
        public void TutorialsAndTheFirstLevelWalkthroughShowOnceAndLockWeaponsOrPauseUntilClosed()
        {
            string data = PlayerHarness.NewDataFolder();
            var p = PlayerHarness.Start("Android", data);
            p.Execute("press Level1");
            // Level 1's first launch opens the tutorial with weapons disabled. Five seconds later
            // the first page is still open, and the second page still holds back the countdown.
            Assert.Contains("TutorialText: \"Tap the monsters", p.Execute("show"));
            Assert.False(Object.FindObjectOfType<WeaponManager>().CanUseWeapons);
            p.Execute("wait 5");
            p.Execute("press TutorialClose");
            string page2 = p.Execute("show");
            Assert.Contains("TutorialText: \"Every fourth", page2);
            Assert.DoesNotContain("CountdownText", page2);
            Assert.False(Object.FindObjectOfType<WeaponManager>().CanUseWeapons);
            p.Execute("press TutorialClose");
            // Weapons come on only when the last page is closed.
            Assert.True(Object.FindObjectOfType<WeaponManager>().CanUseWeapons);
            Assert.Contains("CountdownText: \"3\"", p.Execute("show"));

            // The gem card appears during play and a second later time is stopped. The first-level
            // tutorial counts as done only once the card is closed.
            Assert.Contains("Gems buy special weapons", Play(p, "GemCardClose"));
            p.Execute("wait 1");
            Assert.Equal(0f, Time.timeScale);
            Assert.False(PlayerProgressTracker.Instance.PlayerSave.HasCompletedFirstLevelTutorial);
            p.Execute("press GemCardClose");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerProgressTracker.Instance.PlayerSave.HasCompletedFirstLevelTutorial);

            // The relaunch skips the tutorial and never shows the gem card. Waiting for "Close"
            // stops at the weapon popup's button.
            p = PlayerHarness.Start("Android", data);
            p.Execute("press Level1");
            Assert.Contains("CountdownText: \"3\"", p.Execute("show"));
            string second = Play(p, "Close");
            Assert.Contains("WeaponUnlockedPopupClose", second);
            Assert.DoesNotContain("GemCardClose", second);

            // Survival shows its tutorial on the first run only; starting it again from the menu
            // shows none.
            p.Execute("press Pause");
            p.Execute("press Quit");
            p.Execute("press Survival");
            Assert.Contains("TutorialClose", p.Execute("show"));
            p.Execute("press Pause");
            p.Execute("press Quit");
            p.Execute("press Survival");
            Assert.DoesNotContain("TutorialClose", p.Execute("show"));
        }
    }
}
