/*
 * A turret that hits its targets with chain lightning instead of shots, and loops decorative spark
 * animations on a set of spark objects. Start runs the base setup, which starts the KillMonsters
 * override below. It then starts the sparks one at a time through StartSparks, and each spark runs
 * its own endless Spark coroutine.
 */
using UnityEngine;
using System.Collections;

namespace ColonialDefense
{
    public class ElectricTurret : Turret
    {
        public GameObject LightningPrefab;
        public GameObject[] Sparks;
        public Sprite[] SparkSprites;
        public float BaseSparkDelay = 0.25f;

        public float SparkAngle = 30;
        public float SparkFrameBase = 0.15f;
        public int BaseFrames = 3;
        public float DelayForNextSpark = 0.45f;

        protected override void Start()
        {
            base.Start();
            StartCoroutine(StartSparks());
        }

        /// <summary>
        /// Waits until at least one monster is contained, then waits KillDelay and takes the first
        /// live monster. Destroyed entries are pruned on the way, and an empty result restarts the
        /// wait. The zap spawns a ChainLightning at the parent's position and aims it at the
        /// monster. After each zap there is a further fixed 0.5 s pause before the next check.
        /// </summary>
        protected override IEnumerator KillMonsters()
        {
            while (_remainingKills > 0)
            {
                while (_ContainedMonsters.Count == 0)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(KillDelay);

                Monster monster = FindMonsterToZapAndCleanList();
                if (monster == null)
                    continue;

                var lightningObj =
                    Instantiate
                        (LightningPrefab, transform.parent.position, Quaternion.identity) as
                    GameObject;
                ChainLightning chainLightning = lightningObj.GetComponent<ChainLightning>();
                chainLightning.AttackTarget(monster);

                _remainingKills--;

                yield return new WaitForSeconds(0.5f);
            }

            // Destroying the parent GameObject also removes this turret, because it is a child of
            // that object.
            Destroy(gameObject.transform.parent.gameObject);
        }

        private IEnumerator StartSparks()
        {
            // Each spark starts BaseSparkDelay after the previous one, so their cycles are offset.
            // With four sparks and 0.25 s, the last starts 0.75 s after Start.
            foreach (GameObject spark in Sparks)
            {
                StartCoroutine(Spark(spark));
                yield return new WaitForSeconds(BaseSparkDelay);
            }
        }

        private IEnumerator Spark(GameObject sparkObj)
        {
            SpriteRenderer sprite = sparkObj.GetComponent<SpriteRenderer>();
            Quaternion baseRot = sparkObj.transform.rotation;

            Quaternion mirrorX = Quaternion.Euler(180, 0, 0);
            Quaternion mirrorYZ = Quaternion.Euler(0, 180, 180);

            while (true)
            {
                sprite.enabled = true;

                // The integer Random.Range(0, 3) yields 0, 1 or 2, so frames is BaseFrames - 1 to
                // BaseFrames + 1. With the default of 3 that is 2 to 4 frames per burst.
                int frames = BaseFrames + Random.Range(0, 3) - 1;
                for (int i = 0; i < frames; ++i)
                {
                    sprite.sprite = SparkSprites[Random.Range(0, SparkSprites.Length)];

                    // The random tilt spans ±SparkAngle/2 around the spark's original rotation,
                    // ±15° by default. Each mirror is then applied with a 50% chance, so one
                    // sprite shows several orientations.
                    Quaternion newRot = baseRot * Quaternion.Euler(0, 0, Random.Range(0, SparkAngle) - 0.5f*SparkAngle);
                    if (Random.Range(0, 2) == 0)
                        newRot *= mirrorX;
                    if (Random.Range(0, 2) == 0)
                        newRot *= mirrorYZ;

                    sparkObj.transform.rotation = newRot;
                    
                    // Each frame lasts SparkFrameBase ±25%, so 0.15 gives 0.1125 to 0.1875 s. The
                    // hidden pause below uses the same spread: 0.45 gives 0.3375 to 0.5625 s.
                    yield return new WaitForSeconds(SparkFrameBase + Random.Range(0f, 0.5f*SparkFrameBase) - 0.25f*SparkFrameBase);
                }

                sprite.enabled = false;
                yield return new WaitForSeconds(DelayForNextSpark + Random.Range(0f, 0.5f*DelayForNextSpark) - 0.25f*DelayForNextSpark);
            }
        }
    }
}
