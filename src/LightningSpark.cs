/*
 * Flickers a sprite in bursts. Each burst shows a few randomly chosen spark sprites at small
 * random rotations, some of them mirrored, then hides the sprite and waits before the next burst.
 * The loop runs for the object's lifetime unless DespawnOnFinish is set, in which case the object
 * is destroyed after its first burst.
 */
namespace ColonialDefense
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class LightningSpark : MonoBehaviour
    {
        public Sprite[] SparkSprites;

        public float BaseSparkDelay = 0.25f;
        public float SparkAngle = 30f;
        public float SparkFrameBase = 0.15f;
        public int BaseFrames = 3;
        public float DelayForNextSpark = 0.45f;

        public bool DespawnOnFinish;

        // Use this for initialization
        void Start()
        {
            this.StartCoroutine(this.Spark(this.gameObject));
        }

        #region Coroutines
        private IEnumerator Spark(GameObject sparkObj)
        {
            SpriteRenderer sprite = sparkObj.GetComponent<SpriteRenderer>();
            Quaternion baseRot = sparkObj.transform.rotation;

            var mirrorQuat = Quaternion.Euler(180f, 0, 0);

            while (true)
            {
                sprite.enabled = true;

                // Range(0, 3) yields 0 to 2, so with BaseFrames 3 a burst lasts 2 to 4 frames.
                var frames = BaseFrames + UnityEngine.Random.Range(0, 3) - 1;

                for (int i = 0; i < frames; i++)
                {
                    sprite.sprite = (this.SparkSprites[UnityEngine.Random.Range(0, SparkSprites.Length)]);
                    // Offset is uniform within ±SparkAngle/2 of the starting rotation; with 30
                    // that is -15 to +15 degrees.
                    var newRot = baseRot * Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, this.SparkAngle) - (0.5f * this.SparkAngle));

                    // About half the frames are also flipped 180 degrees about x, which mirrors
                    // the sprite vertically.
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        newRot *= mirrorQuat;
                    }

                    sparkObj.transform.rotation = newRot;
                    // Frame time varies by ±25% around SparkFrameBase: 0.15 gives 0.1125 to 0.1875
                    // seconds.
                    yield return new WaitForSeconds(this.SparkFrameBase + UnityEngine.Random.Range(0f, 0.5f * this.SparkFrameBase) - (0.25f * this.SparkFrameBase));
                }

                sprite.enabled = false;

                if (this.DespawnOnFinish)
                {
                    Destroy(this.gameObject);
                    yield break;
                }

                // The same ±25% spread applies here: 0.45 gives 0.3375 to 0.5625 seconds between
                // bursts.
                yield return new WaitForSeconds(this.DelayForNextSpark + UnityEngine.Random.Range(0f, 0.5f * this.DelayForNextSpark) - (0.25f * this.DelayForNextSpark));
            }
        } 
        #endregion
    }
}
