/*
 * Drives the main menu, store, settings and pause menu through the player's commands. Wherever a
 * test checks that something was saved, it relaunches with PlayerHarness.Start on the same data
 * folder. Lives are read from LivesText and LiveTracker, purchases from IAPManager and the store
 * listing, and sound from the show's sounds line. Purchases recorded for a test are cleared in
 * finally so later tests start unpaid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ColonialDefense;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 9, 10, 12, 13 and 16 typed into the player: lives (and survival only with one), store, settings, saved progress and
    /// the pause menu.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void ALostSurvivalRunCostsALifeShownInTheMenuThatComesBackAfterThirtyMinutes()
        {
            string data = PlayerHarness.NewDataFolder();
            var p = PlayerHarness.Start("Android", data);
            PlayerHarness.StartSurvival(p);
            // Fifty seconds without taps lose the survival run, and typing a name leaves the score
            // screen.
            p.Execute("wait 50");
            p.Execute("type NameInput Alice");
            p.Execute("press Menu");
            // One lost run leaves 4 of 5 lives, with the next one just under 30 minutes away,
            // matched as 29:00 to 29:59.
            Assert.Matches("LivesText: \"Lives 4/5, next life in 29:[0-5][0-9]\"", p.Execute("show"));

            Assert.Contains("LivesText: \"Lives 4/5, next life in 29:", PlayerHarness.Start("Android", data).Execute("show"));
            // Moving the next-life time 30 minutes earlier and saving makes the next launch show 5
            // of 5.
            PlayerProgressTracker.Instance.PlayerSave.TimeOfNextLife -= TimeSpan.FromMinutes(30);
            PlayerProgressTracker.Instance.SaveAllData();
            Assert.Contains("LivesText: \"Lives 5/5\"", PlayerHarness.Start("Android", data).Execute("show"));
        }

        [Fact]
        public void WithNoLivesLeftNeitherSurvivalNorItsRestartCanBePressedUntilALifeComesBack()
        {
            var p = PlayerHarness.Start();
            // Four lives lost here plus the lost run leave none, so both Restart and Survival
            // refuse presses.
            for (int i = 0; i < 4; i++)
            {
                LiveTracker.Instance.LoseLife();
            }
            PlayerHarness.StartSurvival(p);
            p.Execute("wait 50");
            p.Execute("press DeclineName");
            Assert.Contains("error: button Restart is not interactable", p.Execute("press Restart"));
            p.Execute("press Menu");
            Assert.Contains("error: button Survival is not interactable", p.Execute("press Survival"));

            LiveTracker.Instance.RefillLives();
            // A short wait lets the menu take in the refill before Survival is pressed.
            p.Execute("wait 0.1");
            Assert.Contains("scene: GameScene", p.Execute("press Survival"));
        }

        [Fact]
        public void StoreItemsShowTheBillingStateAndEveryAttemptIsRefusedUnpaid()
        {
            var p = PlayerHarness.Start();
            p.Execute("press Store");
            // Each listed item shows its name, whether it can be pressed and a colour. Refilling
            // lives is greyed out here.
            const string offered = "RefillLives(not interactable)[grey] UnlimitedLives[white] NoAds[white] Pro[white] AllWeapons[white]";
            Assert.Contains(offered, p.Execute("show"));
            foreach (string id in new[] { "UnlimitedLives", "NoAds", "Pro", "AllWeapons" })
            {
                // Every attempt is refused while the store answers unpaid, and afterwards the
                // listing and IAPManager's flags are unchanged.
                Assert.Contains("Store: " + id + " not bought, the store answered unpaid", p.Execute("press " + id));
            }
            Assert.Contains(offered, p.Execute("show"));
            Assert.False(IAPManager.Instance.NoAds || IAPManager.Instance.AllWeapons || IAPManager.Instance.UnlimmitedLives);

            try
            {
                Unibiller.RecordPurchaseForTest("NoAds");
                Unibiller.RecordPurchaseForTest("AllWeapons");
                // The bought items turn green and can no longer be pressed, and Pro becomes grey
                // and unpressable too.
                Assert.Contains("NoAds(not interactable)[green] Pro(not interactable)[grey] AllWeapons(not interactable)[green]", p.Execute("show"));
                string level = p.Execute("press Survival");
                Assert.Contains("scene: GameScene", level);
                // With NoAds, starting a level shows no interstitial. With AllWeapons, 6 weapon
                // types are saved, and every slot has a weapon and its private _isUnlocked set,
                // which is read by reflection.
                Assert.DoesNotContain("Interstitial", level);
                FieldInfo unlocked = typeof(WeaponSlot).GetField("_isUnlocked", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.Equal(6, PlayerProgressTracker.Instance.PlayerSave.UnlockedWeaponTypes.Count);
                Assert.All(UnityEngine.Object.FindObjectsOfType<WeaponSlot>(), s => Assert.True(s.AssignedWeapon != null && (bool)unlocked.GetValue(s)));
            }
            finally
            {
                PlayerHarness.PurchaseCounts.Clear();
            }
        }

        [Fact]
        public void EffectsTurnedOffStayOffAfterARelaunchAndMusicOffStopsTheMusic()
        {
            string data = PlayerHarness.NewDataFolder();
            // The first launch turns sound effects off, and the second launch on the same folder
            // still shows them off.
            PlayerHarness.Start("Android", data).Execute("press SoundFx");
            var p = PlayerHarness.Start("Android", data);
            Assert.Contains("SoundFx/Label: \"Sound effects: off\"", p.Execute("show"));

            PlayerHarness.StartSurvival(p);
            p.Execute("wait 8");
            Vector3 m = MonsterManager.Instance.LivingMonsters.First().transform.position;
            p.Execute(FormattableString.Invariant($"tap {m.x} {m.y}"));
            // A tap kill still scores 10 with effects off, and only the survival music plays.
            Assert.Equal(10, ScoreManager.Instance.Score);
            Assert.Contains("sounds: SurvivalMusic(AudioUtilities)\n", p.Execute("show"));

            p.Execute("press Pause");
            p.Execute("press Settings");
            p.Execute("press Music");
            // Turning music off from the pause settings leaves the sounds line empty.
            Assert.Contains("sounds:\n", p.Execute("show"));
        }

        [Fact]
        public void ProgressIsSavedToPlayerSaveBinAndReadBackOnTheNextLaunch()
        {
            string data = PlayerHarness.NewDataFolder();
            var p = PlayerHarness.Start("Android", data);
            PlayerHarness.StartSurvival(p);
            p.Execute("press Pause");
            p.Execute("press Quit");
            // Quitting from pause writes PlayerSave.bin to the data folder.
            Assert.True(File.Exists(Path.Combine(data, "PlayerSave.bin")));

            p = PlayerHarness.Start("Android", data);
            p.Execute("press Survival");
            Assert.DoesNotContain("TutorialClose", p.Execute("show"));

            // A save cut off mid-write starts the game afresh.
            string save = Path.Combine(data, "PlayerSave.bin");
            // Keeps only the first 100 bytes of the save.
            File.WriteAllBytes(save, File.ReadAllBytes(save).Take(100).ToArray());
            p = PlayerHarness.Start("Android", data);
            p.Execute("press Survival");
            Assert.Contains("TutorialClose", p.Execute("show"));
        }

        [Fact]
        public void PauseStopsTimeAndWeaponsAndSettingsResumeAndQuitWork()
        {
            var p = PlayerHarness.Start();
            PlayerHarness.StartSurvival(p);
            p.Execute("press Pause");
            var weapons = UnityEngine.Object.FindObjectOfType<WeaponManager>();
            // While paused, a two-second wait leaves Time.time unchanged.
            float time = Time.time;
            p.Execute("wait 2");
            Assert.Equal(time, Time.time);
            Assert.False(weapons.CanUseWeapons);
            Assert.Contains("PausedText", p.Execute("show"));

            p.Execute("press Settings");
            string settings = p.Execute("show");
            // Settings hide the paused text, and SettingsBack brings it back.
            Assert.Contains("SettingsMenuRoot/SoundFx/Label: \"Sound effects: on\"", settings);
            Assert.DoesNotContain("PausedText", settings);
            p.Execute("press SettingsBack");
            Assert.Contains("PausedText", p.Execute("show"));

            p.Execute("press Resume");
            Assert.True(weapons.CanUseWeapons);
            // Quitting from pause leaves timeScale at 1, just as Resume does.
            Assert.Equal(1f, Time.timeScale);
            p.Execute("press Pause");
            Assert.Contains("scene: MainMenu", p.Execute("press Quit"));
            Assert.Equal(1f, Time.timeScale);

            // A run quit mid-play takes its music and play timer with it.
            p.Execute("press Survival");
            p.Execute("wait 5");
            p.Execute("press Pause");
            p.Execute("press Quit");
            // After 121 seconds in the menu the sounds line is empty. Thirteen seconds into the
            // new run the elapsed time is about 10, not carried on from the quit run's 5.
            p.Execute("wait 121");
            Assert.Contains("sounds:\n", p.Execute("show"));
            p.Execute("press Survival");
            p.Execute("wait 13");
            Assert.InRange(GameController.Instance.ElapsedGameTime, 9.5f, 10.5f);
        }
    }
}
