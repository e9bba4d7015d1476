/*
 * Plays survival through GamePlayer.Player commands and checks weapons through WeaponManager,
 * ScoreManager, and the monsters' health and slow counts. Survival goes through the menu and
 * tutorial and waits out the countdown, optionally unlocking every weapon in the save first. Gems
 * reads the gem count from show, NearestMonster waits until a monster is in view, and StillSnake
 * pins a target in place and stops vehicles from losing. Pressing a slot buys a special weapon
 * with gems, and "drag a b" forms a combo from two slots. Most tests therefore grant gems with
 * ModifyGems just before doing either.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ColonialDefense;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 4, 5 and 6 typed into the player: tap weapon, gems and score; special weapons; combos.
    /// </summary>
    public class WeaponTests
    {
        /// <summary>Survival with its tutorial closed and the countdown over; unlockAll through the save.</summary>
        private static GamePlayer.Player Survival(bool unlockAll = false)
        {
            var p = PlayerHarness.Start();
            if (unlockAll)
            {
                // This runs while still on the menu, before Survival is pressed.
                PlayerProgressTracker.Instance.UnlockAllWeapons();
            }
            p.Execute("press Survival");
            // The three tutorial pages are closed without being checked, and the 4 s wait outlasts
            // the 3 s countdown.
            for (int i = 0; i < 3; i++)
            {
                p.Execute("press TutorialClose");
            }
            p.Execute("wait 4");
            return p;
        }

        private static string Gems(GamePlayer.Player p)
        {
            // Returns only the digits, as a string, so tests compare against "0", "1" and so on.
            return Regex.Match(p.Execute("show"), "CrystalsText: \"(\\d+)\"").Groups[1].Value;
        }

        /// <summary>The living monster nearest the vehicle, on screen above the weapon bar.</summary>
        private static Monster NearestMonster(GamePlayer.Player p)
        {
            Monster[] seen;
            // Waits in 0.2 s steps, at most 100 times (20 s of game time), until some monster lies
            // within |x| < 7 and |y| < 3.5. If none ever does, First below throws.
            for (int i = 0; (seen = MonsterManager.Instance.LivingMonsters.Where(m => Mathf.Abs(m.transform.position.x) < 7f
                && Mathf.Abs(m.transform.position.y) < 3.5f).ToArray()).Length == 0 && i < 100; i++)
            {
                p.Execute("wait 0.2");
            }
            // Sorts by distance from the origin.
            return seen.OrderBy(m => m.transform.position.magnitude).First();
        }

        private static string Do(GamePlayer.Player p, string command, params float[] xy)
        {
            // Each number is appended with invariant formatting, so Do(p, "tap", 1.5f, 2f) sends
            // "tap 1.5 2" under any culture.
            return p.Execute(command + string.Concat(xy.Select(v => " " + v.ToString(CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void TapKillsScoreAndTheFourthDropsAGemThatASwipeCollects()
        {
            var p = Survival();
            // Taps the nearest monster until a gem exists, giving up after 40 taps, in which case
            // FindObjectOfType below finds nothing.
            for (int i = 0; Object.FindObjectsOfType<Gem>().Length == 0 && i < 40; i++)
            {
                Vector3 m = NearestMonster(p).transform.position;
                Do(p, "tap", m.x, m.y);
            }
            Vector3 gem = Object.FindObjectOfType<Gem>().transform.position;
            Assert.NotEqual("0", Regex.Match(p.Execute("show"), "ScoreText: \"(\\d+)\"").Groups[1].Value);
            // Started out of a tap's reach: the swipe's line takes the gem, once its pickup delay is over.
            Do(p, "swipe", gem.x - 1.5f, gem.y, gem.x + 1.5f, gem.y);
            Assert.Equal("0", Gems(p));

            // Half a second outlasts the pickup delay, so the same swipe now adds one gem, shown
            // both in the total and as a +1 change.
            p.Execute("wait 0.5");
            Do(p, "swipe", gem.x - 1.5f, gem.y, gem.x + 1.5f, gem.y);
            string show = p.Execute("show");
            Assert.Contains("CrystalsText: \"1\"", show);
            Assert.Contains("CrystalChangeText: \"+1\"", show);
        }

        [Fact]
        public void ATapSparesAFriendlyBesideAnEnemyButHurtsOneAlone()
        {
            var p = Survival();
            // A snake and a friendly stand 0.2 apart, with a lone friendly on the opposite side.
            MonsterManager.Instance.SpawnMonster(GamePlayer.MonsterPrefabs.Snake, new Vector3(3f, 3f, 0f));
            MonsterManager.Instance.SpawnMonster(GamePlayer.MonsterPrefabs.Friendly, new Vector3(3.2f, 3f, 0f));
            MonsterManager.Instance.SpawnMonster(GamePlayer.MonsterPrefabs.Friendly, new Vector3(-3f, 3f, 0f));
            // The last three entries in the living list are the ones just spawned, in spawn order.
            Monster[] spawned = MonsterManager.Instance.LivingMonsters.Skip(MonsterManager.Instance.LivingMonsterCount - 3).ToArray();
            p.Execute("wait 0.1");
            Vector3 snake = spawned[0].transform.position, lone = spawned[2].transform.position;
            float friendlyHealth = spawned[1].Health, loneHealth = spawned[2].Health;

            Do(p, "tap", snake.x, snake.y);
            Do(p, "tap", lone.x, lone.y);

            // Unity's overloaded == reports a destroyed object as null, so one tap killed the
            // snake.
            Assert.True(spawned[0] == null);
            // The friendly beside the snake keeps its health, and the lone friendly loses exactly
            // 1.
            Assert.Equal(friendlyHealth, spawned[1].Health);
            Assert.Equal(loneHealth - 1f, spawned[2].Health);
        }

        [Fact]
        public void BoughtLaserHurtsWhatItsSwipeCrossesThenRunsOutAndTheTapWeaponReturns()
        {
            var p = Survival();
            // Three gems buy the laser in slot 1 and leave 0.
            ScoreManager.Instance.ModifyGems(3);
            p.Execute("press Slot1");
            Assert.Equal("0", Gems(p));
            var weapons = Object.FindObjectOfType<WeaponManager>();
            Assert.IsType<LaserWeapon>(weapons.CurrentWeapon);

            // Along its way to the vehicle, from behind it: the finger overtakes it.
            Monster target = NearestMonster(p);
            // d points from the monster toward the origin and is 1.5 units long. A monster at (3,
            // 0) therefore gets a swipe from (4.5, 0) to (1.5, 0).
            Vector3 m = target.transform.position, d = -m.normalized * 1.5f;
            Do(p, "swipe", m.x - d.x, m.y - d.y, m.x + d.x, m.y + d.y);
            // The target either died, so it compares equal to null, or lost health.
            Assert.True(target == null || target.Health < target.MaxHealth);
            Assert.Contains("LaserScorch(Clone)", p.Execute("show"));

            // Two full-width swipes use up the laser. The tap weapon then returns, and the laser
            // is left on cooldown.
            p.Execute("swipe -7 4 7 4");
            p.Execute("swipe -7 4 7 4");
            Assert.IsType<TapWeapon>(weapons.CurrentWeapon);
            Assert.False(weapons.SpecialWeapons[0].IsOffCooldown);
        }

        [Fact]
        public void EachOfTheFifteenCombosFormsByDragCostsBothPartsAndShowsItsTutorialOnce()
        {
            // Vehicles cannot lose, so the long series of waits cannot end the run.
            var p = Survival(unlockAll: true);
            foreach (var v in Object.FindObjectsOfType<Vehicle>())
            {
                v.CanLose = false;
            }
            var weapons = Object.FindObjectOfType<WeaponManager>();
            // This list is live from the save and is only read after all rounds are done.
            var seen = PlayerProgressTracker.Instance.PlayerSave.ComboWeaponTutorialsSeen;
            // Five rounds of three combos that share no part; a round's parts then cool down.
            string[] rounds = { "1 2,3 4,5 6", "1 3,2 5,4 6", "1 4,2 6,3 5", "1 5,2 4,3 6", "1 6,2 3,4 5" };
            foreach (string round in rounds)
            {
                // A vehicle takes one shield at a time: the last round's goes (at the end of a frame).
                foreach (var s in Object.FindObjectsOfType<Shield>())
                {
                    Object.Destroy(s.gameObject);
                }
                p.Execute("wait 0.1");
                foreach (string pair in round.Split(','))
                {
                    // Slot numbers are the single digits at positions 0 and 2 of a pair such as "1
                    // 2", and subtracting '1' makes them zero-based indexes.
                    int a = pair[0] - '1', b = pair[2] - '1';
                    int cost = weapons.SpecialWeapons[a].GemCost + weapons.SpecialWeapons[b].GemCost;
                    // Granting one gem more than the pair costs means the 1 left afterwards proves
                    // both parts were charged.
                    ScoreManager.Instance.ModifyGems(cost + 1);
                    p.Execute("drag " + pair);
                    Assert.Equal("1", Gems(p));
                    // The combo's tutorial popup holds time at scale 0 until ComboPopupClose is
                    // pressed.
                    Assert.Equal(0f, Time.timeScale);
                    p.Execute("press ComboPopupClose");
                    // Every combo fires on these (turrets, bombs, walls, clouds, lasers), short of the
                    // screen's edges, where monsters come in; four of them empty any combo.
                    for (int i = 0; i < 4; i++)
                    {
                        p.Execute("swipe -3.5 1.1 3.5 1.1");
                    }
                    Assert.IsType<TapWeapon>(weapons.CurrentWeapon);
                    // Both parts must now be cooling down.
                    Assert.False(weapons.SpecialWeapons[a].IsOffCooldown || weapons.SpecialWeapons[b].IsOffCooldown);
                    // Takes back the spare gem so the next pair again starts from its exact cost
                    // plus one.
                    ScoreManager.Instance.ModifyGems(-1);
                }
                // 15.5 s lets this round's parts cool down before a later round uses them again.
                p.Execute("wait 15.5");
            }
            // Five rounds of three pairs must record fifteen distinct combo tutorials.
            Assert.Equal(15, seen.Distinct().Count());

            // Slots 2 and 1 cost 7 together here, leaving 0. The laser bomb's tutorial was already
            // seen, so time is not paused.
            ScoreManager.Instance.ModifyGems(7);
            p.Execute("drag 2 1");
            Assert.Equal("0", Gems(p));
            Assert.IsType<LaserBombWeapon>(weapons.CurrentWeapon);
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>A snake that stands still at x, y (Start run), and no vehicle to lose.</summary>
        private static Monster StillSnake(GamePlayer.Player p, float x, float y)
        {
            foreach (var v in Object.FindObjectsOfType<Vehicle>())
            {
                v.CanLose = false;
            }
            MonsterManager.Instance.SpawnMonster(GamePlayer.MonsterPrefabs.Snake, new Vector3(x, y, 0f));
            // The last entry in the living list is the snake just spawned.
            Monster snake = MonsterManager.Instance.LivingMonsters.Last();
            // Speed 0 keeps the snake where it was spawned.
            snake.Speed = 0f;
            p.Execute("wait 0.1");
            return snake;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AFadingCloudNeitherReleasesTwiceNorSlowsNewcomersForGood(bool storm)
        {
            var p = Survival();
            var weapons = Object.FindObjectOfType<WeaponManager>();
            // Storm selects the lightning spray combo's cloud, and otherwise the spray weapon in
            // slot 3 is used.
            GameObject cloud = storm ? weapons.ComboWeapons.OfType<LightningSprayWeapon>().First().SprayPrefab
                : ((SprayWeapon)weapons.SpecialWeapons[2]).SprayPrefab;
            Monster leaving = StillSnake(p, 3f, 2f), coming = StillSnake(p, -6f, 2f);
            Object.Instantiate(cloud, new Vector3(3f, 2f, 0f), Quaternion.identity);
            p.Execute("wait 0.2");
            // The snake under the cloud is slowed once, and the one at x = -6 is outside it.
            Assert.Equal(1, leaving.SlowCount);

            p.Execute("wait 4.2"); // its four seconds are over: the one-second fade
            // After the fade the slow has been released exactly once, bringing the count back to
            // 0.
            Assert.Equal(0, leaving.SlowCount);
            // The snakes swap roles: one leaves the cloud's spot and the other moves onto it, and
            // neither may be slowed afterwards.
            leaving.transform.position = new Vector3(6f, 2f, 0f);
            coming.transform.position = new Vector3(3f, 2f, 0f);
            p.Execute("wait 1.2");
            Assert.Equal(0, leaving.SlowCount);
            Assert.Equal(0, coming.SlowCount);
        }

        [Fact]
        public void ASprayCloudHurtsBySprayDpsPerSecond()
        {
            var p = Survival(unlockAll: true);
            Monster snake = StillSnake(p, 2f, 2f);
            // With health 5 the snake survives a second of 2 damage, so the loss can still be
            // measured.
            snake.Health = 5f;
            ScoreManager.Instance.ModifyGems(3);
            // Three gems buy the spray in slot 3, and the swipe lays its cloud across the snake at
            // (2, 2).
            p.Execute("press Slot3");
            p.Execute("swipe 1 2 3.5 2");
            // Health is measured after the swipe, so only the following second of damage counts.
            float before = snake.Health;
            p.Execute("wait 1");
            Assert.Equal(2f, before - snake.Health, 2); // the cloud's SprayDPS
        }

        [Fact]
        public void StormCloudsLaidAsTheLightningTicksBreakNothing()
        {
            var p = Survival(unlockAll: true);
            StillSnake(p, 0f, 2f);
            ScoreManager.Instance.ModifyGems(6);
            // Six gems pay for the combo of slots 3 and 6.
            p.Execute("drag 3 6");
            p.Execute("press ComboPopupClose");
            // Both outputs are joined, so an exception logged during the swipe or during the 1.5 s
            // after it fails the test.
            string log = p.Execute("swipe -4 2 4 2") + p.Execute("wait 1.5");
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void APoisonBombGoesOffWhereItLiesAndItsSlowWearsOff()
        {
            var p = Survival();
            Monster snake = StillSnake(p, 3f, 2f);
            var bomb = Object.FindObjectOfType<WeaponManager>().ComboWeapons.OfType<PoisonBombWeapon>().First().BombPrefab;
            // The bomb is placed directly on the still snake.
            Object.Instantiate(bomb, new Vector3(3f, 2f, 0f), Quaternion.identity);
            p.Execute("wait 0.7");
            Assert.Equal(1, snake.SlowCount);
            // The haze must sit exactly where the bomb was placed.
            Assert.Equal(new Vector3(3f, 2f, 0f), Object.FindObjectOfType<MainHazeExpand>().transform.position);

            // Two more seconds and the slow has worn off.
            p.Execute("wait 2");
            Assert.Equal(0, snake.SlowCount);
        }

        [Fact]
        public void ALaserWallThatSpendsItsKillsTakesItsPillarsWithIt()
        {
            var p = Survival(unlockAll: true);
            // Sixteen still snakes stand 0.4 apart from x = -3 to x = 3 along y = 2, just below
            // the wall's swipe at y = 2.2.
            for (int i = 0; i < 16; i++)
            {
                StillSnake(p, -3f + 0.4f * i, 2f);
            }
            ScoreManager.Instance.ModifyGems(6);
            p.Execute("drag 3 1");
            p.Execute("press ComboPopupClose");
            p.Execute("swipe -3.5 2.2 3.5 2.2");
            p.Execute("wait 0.2");
            string show = p.Execute("show");
            // Once its kills are spent, neither the wall nor its pillars may remain in the scene.
            Assert.DoesNotContain("LaserWall(Clone)", show);
            Assert.DoesNotContain("LaserPillar(Clone)", show);
        }

        [Fact]
        public void ADropOnASlotWithoutItsContainerImageStillFormsTheCombo()
        {
            var p = Survival();
            // Slot 6 loses its container image before anything is dragged onto it.
            Object.FindObjectsOfType<WeaponDropComponent>().First(d => d.name == "Slot6").ContainerImage = null;
            ScoreManager.Instance.ModifyGems(6);
            // Slots 1 and 6 form the lightning laser.
            p.Execute("drag 1 6");
            Assert.IsType<LightningLaserWeapon>(Object.FindObjectOfType<WeaponManager>().CurrentWeapon);
        }

        [Fact]
        public void AnEndHandlerThatStartsAnotherAnimationKeepsItPlaying()
        {
            var p = PlayerHarness.Start();
            var go = new GameObject("Animated");
            SpriteAnimation once = GamePlayer.MonsterPrefabs.Anim(go, "Once", "Once", 2, 12f, false);
            SpriteAnimation loop = GamePlayer.MonsterPrefabs.Anim(go, "Loop", "Loop", 2, 12f, true);
            var animator = go.AddComponent<SpriteAnimator>();
            // The end handler starts the looping animation from inside the end event itself.
            animator.OnAnimationEnd += n => animator.PlayAnimation(loop);
            animator.PlayAnimation(once);
            Assert.DoesNotContain("Exception", p.Execute("wait 0.5"));
            // Half a second later there must be no logged exception, and the looping animation
            // must still be current.
            Assert.Same(loop, animator.CurrentAnimation);
        }

        [Fact]
        public void RefusedPurchasesAndCombosCostNothing()
        {
            var p = Survival();
            // A new save: Bomb (slot 2) locked; Laser 3 + Lightning 3 cost more than 5.
            ScoreManager.Instance.ModifyGems(5);
            // The locked bomb cannot be bought, so this press costs nothing.
            p.Execute("press Slot2");
            // A combo with a locked part is refused.
            p.Execute("drag 2 1");
            // Dropping a slot on itself is not a combo.
            Assert.Contains("Invalid weapon combo", p.Execute("drag 1 1"));
            // Laser plus lightning costs 6, more than the 5 held.
            p.Execute("drag 1 6");
            // All four refusals leave the 5 gems untouched.
            Assert.Equal("5", Gems(p));

            // With 9 gems the laser costs 3, leaving 6, and slot 6 is refused while the laser is
            // current.
            ScoreManager.Instance.ModifyGems(4);
            p.Execute("press Slot1");
            p.Execute("press Slot6"); // while the laser is current
            Assert.Equal("6", Gems(p));

            // Two swipes use up the laser and start its cooldown.
            p.Execute("swipe -7 4 7 4");
            p.Execute("swipe -7 4 7 4");
            p.Execute("press Slot1"); // the laser cools down for 10 s, alone or in a combo
            // A combo that needs the cooling laser is refused as well.
            p.Execute("drag 6 1");
            Assert.Equal("6", Gems(p));
            p.Execute("wait 10.5");
            // After 10.5 s the laser sells again: 6 - 3 = 3.
            p.Execute("press Slot1");
            Assert.Equal("3", Gems(p));
        }
    }
}
