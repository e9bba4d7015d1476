/*
 * Spawns monsters by hand with MonsterManager.SpawnMonster into a running survival scene and steps
 * time with "wait". It checks movement, damage, deaths and infection through the monsters'
 * properties and the show text. WaitFor polls a condition in 0.1-second steps up to 100 times,
 * then asserts it. The infection-target tests make their own MonsterManager on a new GameObject
 * and call GetInfectionTarget and ReleaseInfectionTarget directly.
 */
using System;
using System.Globalization;
using System.Linq;
using ColonialDefense;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 7: the six monster kinds, spawned by hand into a running survival GameScene during its
    /// countdown (no level has every kind), with GameScene's nanobot swarm, then typed commands.
    /// </summary>
    public class MonsterTests
    {
        private static GamePlayer.Player StartGame()
        {
            var p = PlayerHarness.Start();
            PlayerHarness.StartSurvival(p);
            return p;
        }

        private static Monster Spawn(GameObject prefab, float x, float y)
        {
            MonsterManager.Instance.SpawnMonster(prefab, new Vector3(x, y, 0f));
            // The newest spawn is taken to be the last living monster, so nothing may add or
            // remove monsters between the spawn and this read.
            return MonsterManager.Instance.LivingMonsters.Last();
        }

        /// <summary>Taps the monster where it is; returns the show after.</summary>
        private static string Tap(GamePlayer.Player p, Monster m)
        {
            p.Execute(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", m.transform.position.x, m.transform.position.y));
            return p.Execute("show");
        }

        private static void WaitFor(GamePlayer.Player p, Func<bool> condition)
        {
            // Allows up to 10 seconds of game time, and the final assert fails if the condition
            // never held.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                p.Execute("wait 0.1");
            }
            Assert.True(condition());
        }

        [Fact]
        public void EachKindComesAtTheVehicleTapsHurtItAndTheVehicleFalls()
        {
            var p = StartGame();
            var roach = Spawn(MonsterPrefabs.Roach, -5f, 3f);
            var wisp = Spawn(MonsterPrefabs.Wisp, -3.5f, 3f);
            var snake = Spawn(MonsterPrefabs.Snake, 5f, 3f);
            Spawn(MonsterPrefabs.Digger, -6f, -3f);
            Spawn(MonsterPrefabs.Leaper, 6.5f, -3f);
            Spawn(MonsterPrefabs.Friendly, 2f, -2.5f);
            // Half a second lets all six kinds appear in the show before any tap.
            p.Execute("wait 0.5");
            string show = p.Execute("show");
            foreach (var kind in new[] { "Roach", "Wisp", "Snake", "Digger", "Leaper", "Friendly" })
            {
                Assert.Contains(kind + "(Clone)", show);
            }

            // A tap hurts the roach, which swaps in a hurt sprite and leaves it at 1 health.
            Assert.Contains("sprite Roach_WalkHurt_", Tap(p, roach));
            Assert.Equal(1f, roach.Health);
            // Tapping the snake kills it, leaving its body and a blood splat.
            show = Tap(p, snake);
            Assert.Contains("SnakeBody(Clone)", show);
            Assert.Contains("BloodSplat", show);
            // Taps pass a wisp by; a weapon's hit makes it explode and finish the hurt roach beside it.
            Assert.DoesNotContain("WispExplosion(Clone)", Tap(p, wisp));
            wisp.TakeDamage(wisp.Health);
            // A tenth of a second lets the explosion spawn and the roach's body appear.
            p.Execute("wait 0.1");
            show = p.Execute("show");
            Assert.Contains("WispExplosion(Clone)", show);
            Assert.Contains("RoachBody(Clone)", show);

            p.Execute("wait 2");
            Assert.Contains("CrystalsText: \"5\"", p.Execute("show"));
            p.Execute("wait 25");
            // With the rest left alone, 25 seconds later the vehicle at the origin has 0 of 3
            // health.
            Assert.Contains("Vehicle (0.00, 0.00) health 0/3", p.Execute("show"));
        }

        [Fact]
        public void DiggersUnderGroundAndLeapersInTheAirTakeNoDamage()
        {
            var p = StartGame();
            // GameScene's swarm would infect one of them.
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<NanobotSwarm>().gameObject);
            var digger = Spawn(MonsterPrefabs.Digger, -7.5f, 0f);
            var leaper = Spawn(MonsterPrefabs.Leaper, 6f, 0f);

            // Waits for a DigIn frame, then takes the digger's distance from the origin before it
            // burrows.
            WaitFor(p, () => digger.GetComponent<SpriteRenderer>().sprite.name.Contains("DigIn"));
            float before = digger.transform.position.magnitude;
            WaitFor(p, () => digger.IsInvulnerable);
            // While underground the digger's show line lists no sprite, and 5 damage is refused
            // with its 2 health left.
            Assert.DoesNotContain("sprite", p.Execute("show").Split('\n').First(l => l.Contains("Digger(Clone)")));
            Assert.False(digger.TakeDamage(5f));
            Assert.Equal(2f, digger.Health);
            // It comes up BurrowJumpDist (2) nearer the vehicle.
            Assert.Equal(before - 2f, digger.transform.position.magnitude, 2);
            WaitFor(p, () => !digger.IsInvulnerable);
            // Once surfaced, the same 5 damage kills it.
            Assert.True(digger.TakeDamage(5f));

            // The leaper refuses even 1 damage while in the air and takes it once it lands.
            WaitFor(p, () => leaper.IsInvulnerable);
            Assert.False(leaper.TakeDamage(1f));
            WaitFor(p, () => !leaper.IsInvulnerable);
            Assert.True(leaper.TakeDamage(1f));
        }

        [Fact]
        public void AKilledFriendlyDropsGemsAndSpawnsMoreEnemiesTheMoreGemsAreHeld()
        {
            var p = StartGame();
            // Holding 25 gems before the friendly dies sets how many enemies it spawns.
            ScoreManager.Instance.ModifyGems(25);
            var friendly = Spawn(MonsterPrefabs.Friendly, 0f, 4f);
            p.Execute("wait 0.1");
            friendly.TakeDamage(1f);
            string show = p.Execute("show");

            // 25 of 50 gems: (int)Lerp(3, 10, 0.5) = 6 of each of its two enemy kinds.
            Assert.Equal(12, MonsterManager.Instance.LivingMonsterCount);
            // All 12 appear more than 5 from the origin and the friendly is gone. Five gems lie on
            // the ground, and none of this counts as a kill.
            Assert.Equal(12, MonsterManager.Instance.LivingMonsters.Count(m => m.IsEnemy && m.transform.position.magnitude > 5f));
            Assert.Equal(5, show.Split('\n').Count(l => l.Contains("Gem(Clone)")));
            Assert.Equal(0, MonsterManager.Instance.MonstersKilled);
        }

        /// <summary>How near the monster's right vector, kept in the screen plane, points at a spot.</summary>
        private static float Facing(Monster m, Vector3 at)
        {
            // The right vector must stay in the screen plane. Its dot with the unit direction is 1
            // when facing the spot, 0.999 is about 2.6 degrees off and 0.99 about 8.
            Assert.Equal(0f, m.transform.right.z, 3);
            return Vector3.Dot(m.transform.right, (at - m.transform.position).normalized);
        }

        [Fact]
        public void AMonsterJustOffItsTargetTurnsOntoItInTheScreenPlane()
        {
            var p = StartGame();
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<NanobotSwarm>().gameObject);
            var walkers = new[] { Spawn(MonsterPrefabs.Snake, -7f, 0f), Spawn(MonsterPrefabs.Leaper, 7.5f, 1f), Spawn(MonsterPrefabs.Digger, 0f, -4.5f) };
            var hunter = Spawn(MonsterPrefabs.Roach, 4f, 4.5f);
            var prey = Spawn(MonsterPrefabs.Roach, 0.5f, 4f);
            // The walkers must first face the vehicle at the origin before they are turned 20
            // degrees off it.
            WaitFor(p, () => walkers.All(m => Facing(m, Vector3.zero) > 0.999f));
            // 900 degrees a second is 30 a frame (120 infected), more than the 20 (or 7) left to turn.
            foreach (var m in walkers)
            {
                m.TurnSpeed = 900f;
                m.transform.rotation *= Quaternion.Euler(0f, 0f, 20f);
            }
            // Facing -x, the prey at (0.5, 4) lies 8 degrees to its left.
            hunter.TurnSpeed = 900f;
            hunter.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
            hunter.Infect(null, Color.green);
            // Within 0.2 seconds each must face its target again to within about 8 degrees.
            p.Execute("wait 0.2");

            foreach (var m in walkers)
            {
                Assert.True(Facing(m, Vector3.zero) > 0.99f);
            }
            Assert.True(Facing(hunter, prey.transform.position) > 0.99f);
        }

        [Fact]
        public void InfectionTargetsTheNearestUnclaimedPlainEnemy()
        {
            PlayerHarness.Start();
            // This manager is made outside a game scene, so nothing moves and the picks rest on
            // the spawn positions alone.
            var manager = new GameObject("MonsterManager", typeof(MonsterManager)).GetComponent<MonsterManager>();
            // On the -x axis, facing +x, the facing weight is 1: the score is the distance.
            Spawn(MonsterPrefabs.Roach, -1f, 0f).IsInfected = true;
            Spawn(MonsterPrefabs.Friendly, -1.5f, 0f);
            Spawn(MonsterPrefabs.Wisp, -2f, 0f);
            Spawn(MonsterPrefabs.Digger, -2.5f, 0f);
            Spawn(MonsterPrefabs.Leaper, -3f, 0f);
            var snake = Spawn(MonsterPrefabs.Snake, -4f, 0f);
            var roach = Spawn(MonsterPrefabs.Roach, -5f, 0f);

            // The infected roach, the friendly, the wisp, the digger and the leaper are all passed
            // over. The snake at 4 is picked, then the roach at 5, then nothing, since each pick
            // stays claimed until ReleaseInfectionTarget frees it.
            Assert.Same(snake, manager.GetInfectionTarget(Vector3.zero));
            Assert.Same(roach, manager.GetInfectionTarget(Vector3.zero));
            Assert.Null(manager.GetInfectionTarget(Vector3.zero));
            manager.ReleaseInfectionTarget(snake);
            Assert.Same(snake, manager.GetInfectionTarget(Vector3.zero));
        }

        [Fact]
        public void InfectionPrefersAnEnemyFacingThePointOverANearerOneFacingAway()
        {
            PlayerHarness.Start();
            var manager = new GameObject("MonsterManager", typeof(MonsterManager)).GetComponent<MonsterManager>();
            // Both face +x: at 2 facing away the score is (2 + 2 * 3) / 2 = 4; at 3 facing the point it is 3.
            Spawn(MonsterPrefabs.Snake, 2f, 0f);
            var facing = Spawn(MonsterPrefabs.Snake, -3f, 0f);

            Assert.Same(facing, manager.GetInfectionTarget(Vector3.zero));
        }

        [Fact]
        public void AnInfectedMonsterLeftWithoutATargetTakesTheNextEnemyToCome()
        {
            var p = StartGame();
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<NanobotSwarm>().gameObject);
            var hunter = Spawn(MonsterPrefabs.Snake, -6f, 3f);
            var prey = Spawn(MonsterPrefabs.Snake, -5.5f, 3f);
            p.Execute("wait 0.1");
            // Infecting with a null source and a colour sets the hunter after the prey beside it.
            hunter.Infect(null, Color.green);
            WaitFor(p, () => prey.IsInfected);
            // With the prey gone too, no enemy is free until the next one comes.
            prey.TakeDamage(1f);
            p.Execute("wait 0.2");
            // This snake is spawned after the hunter has held no target for 0.2 seconds, and it
            // must still be taken up within WaitFor's limit.
            var next = Spawn(MonsterPrefabs.Snake, -6f, 2.5f);

            WaitFor(p, () => next.IsInfected);
        }

        [Fact]
        public void TheSwarmInfectsTheNearestEnemyWhichPassesItOnAndDiesAfterFourSeconds()
        {
            var p = PlayerHarness.Start();
            // The menu has no swarm; the survival scene brings one.
            Assert.DoesNotContain("NanobotSwarm", p.Execute("show"));
            PlayerHarness.StartSurvival(p);
            var snake = Spawn(MonsterPrefabs.Snake, -5f, 3f);
            var roach = Spawn(MonsterPrefabs.Roach, -5f, 1f);

            // The swarm infects the snake first, and the roach stays clean until the snake passes
            // the infection on.
            WaitFor(p, () => snake.IsInfected);
            float infected = Time.time;
            Assert.False(roach.IsInfected);
            WaitFor(p, () => roach.IsInfected);
            WaitFor(p, () => snake == null);
            // The snake dies about four seconds after infection, the range allowing for the 0.1
            // steps, and leaves a body.
            Assert.InRange(Time.time - infected, 3.95f, 4.15f);
            Assert.Contains("SnakeBody(Clone)", p.Execute("show"));
        }
    }
}
