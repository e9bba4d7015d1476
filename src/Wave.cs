/*
 * Defines waves and their spawners. A Wave collects the WaveSpawn components on its GameObject and
 * starts them all together. Each frame the level passes in scaled time, and the Wave hands it to
 * each spawner, using the wisp delta for spawners whose monster name contains "wisp". Each
 * WaveSpawn fills a timer and, when the timer passes its interval, spawns its monster through
 * MonsterManager at a random point in one of the spawn regions chosen from its side flags.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

namespace ColonialDefense
{
    public class Wave : MonoBehaviour
    {
        public float Duration = 15.0f;
        public List<WaveSpawn> Spawns;

        void Awake()
        {
			// Spawns is collected again in PostLoad, so it matches the components present at that
			// time.
			Spawns = GetComponents<WaveSpawn>().ToList();
        }
        
        public void PostLoad()
        {
			Spawns = GetComponents<WaveSpawn>().ToList();
        }

        public virtual void StartWave(LevelController level)
        {
            foreach (WaveSpawn spawn in Spawns)
            {
                spawn.WaveStart(level);
            }
        }

        public virtual void UpdateWave(float deltaT, float wispDeltaT)
        {
            foreach (WaveSpawn spawn in Spawns)
            {
                // The name match ignores case, so a prefab named "BigWisp" uses the wisp curve.
                if(spawn.Monster.name.ToLower().Contains("wisp"))
                    spawn.UpdateWaveSpawn(wispDeltaT);
                else
                    spawn.UpdateWaveSpawn(deltaT);
            }
        }
    }
    
    class WaveController
    {
        
    }

    public class WaveSpawn : MonoBehaviour
    {
        public GameObject Monster;
        public float SpawnsPerSecond;
        private float _secondsPerSpawn;
        private float _spawnTimer;

        public bool Left, Right, Top, Bottom;
        private List<SpawnRegion> _spawnRegions;

        void Start()
        {
            // The interval is doubled compared with SpawnsPerSecond. A value of 2 gives one spawn
            // per second of passed delta. A value of 0 gives an infinite interval, so that spawner
            // never fires.
            _secondsPerSpawn = 1f / (SpawnsPerSecond * 0.5f);
        }

        public void CopyFrom(WaveSpawn parent)
        {
            Monster = parent.Monster;
            SpawnsPerSecond = parent.SpawnsPerSecond;
            Left = parent.Left;
            Right = parent.Right;
            Top = parent.Top;
            Bottom = parent.Bottom;
            // This copies a reference to the parent's region list, so both spawners share the same
            // list object until WaveStart builds a new one.
            _spawnRegions = parent._spawnRegions;
            _secondsPerSpawn = 1f / (SpawnsPerSecond * 0.5f);
        }

        public void WaveStart(LevelController level)
        {
            // The timer starts at half an interval, so the first spawn comes after half the usual
            // wait.
            _spawnTimer = 0.5f * _secondsPerSpawn;
            // At least one side flag must be set. With an empty list, SpawnMonster has no region
            // to index.
            _spawnRegions = new List<SpawnRegion>();
            if(Left)
                _spawnRegions.Add(level.LeftSpawn);
            if(Right)
                _spawnRegions.Add(level.RightSpawn);
            if(Top)
                _spawnRegions.Add(level.TopSpawn);
            if(Bottom)
                _spawnRegions.Add(level.BottomwSpawn);
        }

        public void UpdateWaveSpawn(float deltaT)
        {
            _spawnTimer += deltaT;
            if (_spawnTimer > _secondsPerSpawn)
            {
                // The timer resets to zero, and any extra time is discarded, so each call spawns
                // at most one monster.
                _spawnTimer = 0;
                SpawnMonster();
            }
        }

        void SpawnMonster()
        {
            int regionIndex = Random.Range(0, _spawnRegions.Count);
            var position = _spawnRegions[regionIndex].GetRandomPointInRegion();
            MonsterManager.Instance.SpawnMonster(Monster, position);
        }
    }
}
