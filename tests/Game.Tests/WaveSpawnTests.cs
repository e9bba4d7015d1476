/*
 * Tests WaveSpawn, Wave and SurvivalLevel directly, without the player. The constructor resets the
 * engine and builds a MonsterManager and a LevelController whose four spawn regions are vertical
 * segments. Spawner attaches a WaveSpawn, carrying a fresh Snake prefab, to a wave object. Each
 * test steps the engine once after building and before starting a wave. Time then advances only
 * through UpdateWaveSpawn, UpdateWave or Engine.Run, and spawned positions are read back from
 * MonsterManager's living list.
 */
using System.Linq;
using ColonialDefense;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Spawners release monsters at half their set rate, from the edges they name.
    /// </summary>
    public class WaveSpawnTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own level and regions.
        /// </summary>
        private readonly LevelController _level;

        public WaveSpawnTests()
        {
            // Clears the engine's scene before this test's objects are created.
            Engine.Reset();
            new GameObject("MonsterManager", typeof(MonsterManager));
            _level = new GameObject("LevelController", typeof(LevelController)).GetComponent<LevelController>();
            // The left and right regions span y -5 to 5 at x = ±10. The top and bottom regions
            // have zero half-length, so they are the single points (0, 8) and (0, -8).
            _level.LeftSpawn = Region(-10f, 0f, 5f);
            _level.RightSpawn = Region(10f, 0f, 5f);
            _level.TopSpawn = Region(0f, 8f, 0f);
            _level.BottomwSpawn = Region(0f, -8f, 0f);
        }

        private static SpawnRegion Region(float x, float y, float halfLength)
        {
            var region = new GameObject("Region", typeof(SpawnRegion)).GetComponent<SpawnRegion>();
            region.ExtentStart = new GameObject("Start");
            // The segment runs from (x, y - halfLength) to (x, y + halfLength), so Region(-10, 0,
            // 5) spans (-10, -5) to (-10, 5).
            region.ExtentStart.transform.position = new Vector3(x, y - halfLength, 0f);
            region.ExtentStop = new GameObject("Stop");
            region.ExtentStop.transform.position = new Vector3(x, y + halfLength, 0f);
            return region;
        }

        private static GameObject MonsterPrefab(string name)
        {
            // Each call makes a new prefab named after the monster, so clones come out as that
            // name plus Unity's "(Clone)" suffix.
            var prefab = Engine.MakePrefab(new GameObject(name));
            prefab.AddComponent<Snake>();
            return prefab;
        }

        private static WaveSpawn Spawner(GameObject wave, string monster, float spawnsPerSecond)
        {
            var spawn = wave.AddComponent<WaveSpawn>();
            spawn.Monster = MonsterPrefab(monster);
            spawn.SpawnsPerSecond = spawnsPerSecond;
            return spawn;
        }

        private static Vector3[] SpawnedPositions()
        {
            // Positions come back in the manager's living order, which the tests read as spawn
            // order.
            return MonsterManager.Instance.LivingMonsters.Select(m => m.transform.position).ToArray();
        }

        [Fact]
        public void FirstSpawnComesHalfAnIntervalInThenOnePerInterval()
        {
            var spawn = Spawner(new GameObject("Wave 1"), "Snake", 2f);
            spawn.Left = true;
            Engine.Step();
            spawn.WaveStart(_level);

            // At a set rate of 2 per second the spawner releases one per second, the first half an
            // interval in, at 0.5 s: 0.4 s gives none and 0.6 s gives one. The following 1.0 s
            // step does not yet release the second monster, but 0.01 s more does.
            spawn.UpdateWaveSpawn(0.4f);
            Assert.Equal(0, MonsterManager.Instance.LivingMonsterCount);
            spawn.UpdateWaveSpawn(0.2f);
            Assert.Equal(1, MonsterManager.Instance.LivingMonsterCount);
            spawn.UpdateWaveSpawn(1.0f);
            Assert.Equal(1, MonsterManager.Instance.LivingMonsterCount);
            spawn.UpdateWaveSpawn(0.01f);
            Assert.Equal(2, MonsterManager.Instance.LivingMonsterCount);
        }

        [Fact]
        public void MonstersComeOnlyFromTheChosenEdges()
        {
            // A rate of 20 per second releases one every 0.1 s. Each 0.11 s update is longer than
            // one interval and shorter than two, so 40 updates give exactly 40 monsters.
            var spawn = Spawner(new GameObject("Wave 1"), "Snake", 20f);
            spawn.Right = true;
            spawn.Top = true;
            Engine.Step();
            spawn.WaveStart(_level);

            for (int i = 0; i < 40; i++)
                spawn.UpdateWaveSpawn(0.11f);

            Vector3[] positions = SpawnedPositions();
            Assert.Equal(40, positions.Length);
            // Right-edge spawns lie on x = 10 within y -5 to 5, and top spawns can only be the
            // point (0, 8) because that region has no length.
            Assert.All(positions, p => Assert.True(
                (p.x == 10f && p.y >= -5f && p.y <= 5f) || (p.y == 8f && p.x == 0f)));
            // Both chosen edges must appear at least once, so the spawner does not stick to a
            // single edge.
            Assert.Contains(positions, p => p.x == 10f);
            Assert.Contains(positions, p => p.y == 8f);
        }

        [Fact]
        public void SurvivalLoopsBackToTheFirstOfItsLastWaves()
        {
            // Points the save location at a new folder for this test.
            Application.persistentDataPath = PlayerHarness.NewDataFolder();
            new GameObject("AudioUtilities", typeof(AudioUtilities));
            var ui = new GameObject("WaveUI", typeof(WaveUIController)).GetComponent<WaveUIController>();
            ui.WaveText = new GameObject("WaveText", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            ui.WaveProgressBar = new GameObject("Bar", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            // Both curves return 1 for any time, so anything the level scales by them is scaled by
            // one.
            _level.WaveCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            _level.WispCurve = _level.WaveCurve;

            var root = new GameObject("Survival");
            foreach (var monster in new[] { "A", "B", "C" })
            {
                // Names run Wave 1 to Wave 3 from the child count taken before parenting. Each
                // wave lasts 1 s and has one left spawner at a set rate of 2, so A spawns at 0.5
                // s, B at 1.5 s and C at 2.5 s.
                var wave = new GameObject("Wave " + (root.transform.childCount + 1)).AddComponent<Wave>();
                wave.transform.parent = root.transform;
                wave.Duration = 1f;
                Spawner(wave.gameObject, monster, 2f).Left = true;
                wave.PostLoad();
            }
            var survival = root.AddComponent<SurvivalLevel>();
            // With three waves and the last two repeated, the loop returns to the second wave, B.
            survival.LastWavesToRepeat = 2;
            Engine.Step();
            survival.StartLevel();

            // Waves A, B, C, then B again (twice as fast on its second run), not C.
            Engine.Run(3.1f);
            Assert.Equal(new[] { "A(Clone)", "B(Clone)", "C(Clone)" }, MonsterManager.Instance.LivingMonsters.Select(m => m.name));
            // B's repeat starts at 3.0 s, and at double rate its first spawn comes a quarter
            // second in, at 3.25 s, inside this half second.
            Engine.Run(0.5f);
            Assert.Equal("B(Clone)", MonsterManager.Instance.LivingMonsters.Last().name);
        }

        [Fact]
        public void WispSpawnersRunOnTheWispTime()
        {
            var wave = new GameObject("Wave 1").AddComponent<Wave>();
            Spawner(wave.gameObject, "Snake", 2f).Left = true;
            Spawner(wave.gameObject, "Wisp", 2f).Bottom = true;
            wave.PostLoad();
            Engine.Step();
            wave.StartWave(_level);

            // In ordinary time, 0.6 s would release the left snake due at 0.5 s. Only the bottom
            // wisp appears, at y = -8, so the second argument drives the wisp spawner and the
            // first, 0, drives the rest.
            wave.UpdateWave(0f, 0.6f);

            Vector3[] positions = SpawnedPositions();
            Assert.Single(positions);
            Assert.Equal(-8f, positions[0].y);
        }
    }
}
