/*
 * A non-hostile monster whose result depends on how it ends. Reaching its target grants GemBonus
 * gems and removes it without penalty. Being killed with points scatters GemPenalty gem pickups,
 * summons enemies from the level's four spawn regions and leaves a body if one is set. In both
 * cases it leaves the living list without raising the death event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class Friendly : Monster
    {
        public GameObject[] EnemySpawns;
        public GameObject GemPrefab;
        public int GemBonus = 5;
        public int GemPenalty = 5;
        public int MinPenaltySpawns = 3;
        public int MaxPenaltySpawns = 10;
        public int GemsForMaxPenalty = 50;

        protected override IEnumerator AttackProcedure()
        {
            AudioUtilities.Play(AttackSound, 1f);
            ScoreManager.Instance.ModifyGems(GemBonus);
            OnDeath(false);
            yield return null;
        }

        protected override void OnDeath(bool awardPoints = true)
        {
            if (awardPoints)
            {

                for (int i = 0; i < GemPenalty; ++i)
                {
                    var offset = transform.position + (UnityEngine.Random.insideUnitCircle.ToV3() * 4);
                    Instantiate(GemPrefab, offset, Quaternion.identity);
                }
                SpawnRegion[] regions = new SpawnRegion[]
                {
                    LevelController.CurrentLevel.BottomwSpawn,
                    LevelController.CurrentLevel.TopSpawn,
                    LevelController.CurrentLevel.LeftSpawn,
                    LevelController.CurrentLevel.RightSpawn
                };

                // The more gems the player holds, the more enemies spawn. For example, 25 gems
                // with GemsForMaxPenalty 50 gives 0.5, and Lerp(3, 10, 0.5) = 6.5 truncates to 6
                // enemies for each prefab in EnemySpawns.
                float gemPercent = (float)ScoreManager.Instance.Gems / (float)GemsForMaxPenalty;
                gemPercent = Mathf.Clamp01(gemPercent);

                int enemySpawns = (int)Mathf.Lerp(MinPenaltySpawns, MaxPenaltySpawns, gemPercent);
                for (int i = 0; i < EnemySpawns.Length; ++i)
                {
                    for (int j = 0; j < enemySpawns; ++j)
                    {
                        // The integer Random.Range excludes its upper bound, so it picks one of
                        // the four regions with equal chance.
                        var rndIndex = Random.Range(0, 4);
                        var region = regions[rndIndex];
                        var pos = region.GetRandomPointInRegion();
                        MonsterManager.Instance.SpawnMonster(EnemySpawns[i], pos);
                    }
                }

                if (Body != null)
                {
                    Instantiate(Body, transform.position, transform.rotation);
                }
            }
            MonsterManager.Instance.NotifyMonsterDeathWithoutEvent(this);
            DestroyObject(gameObject);
        }
    }
}
