/*
 * Holds one named frame sequence and its playback settings for SpriteAnimator. Frames are put in
 * name order at Awake and can be thinned to every other frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ColonialDefense
{
    public class SpriteAnimation : MonoBehaviour
    {
        #region Inspector props

        public string AnimationName;
        public float FramesPerSecond = 60f;
        public float PlaybackSpeed = 1f;
        public Sprite[] Frames;
        public bool IsLooped;

        #endregion

        #region Private props

        [HideInInspector]
        public bool DropOddFrames;

        #endregion

        #region Event handlers

        #endregion

        #region Public methods

        #endregion

        #region Constructors

        #endregion

        #region Public getters

        #endregion

        #region Lifetime methods

        private void Awake()
        {
            SortFrames();
        }

        #endregion

        #region Private methods

        private void SortFrames()
        {
            // Uses default string ordering, not numeric, so frames named walk_2 and walk_10 end up
            // with walk_10 first.
            Frames = Frames.OrderBy((s) => s.name).ToArray();
        }

        public void EnableFrameDropping()
        {
            // Guarded so a second call does not thin the already-thinned frames again.
            if (DropOddFrames)
            {
                return;
            }

            SortFrames();
            List<Sprite> updateFrames = new List<Sprite>();
            for (int i = 0; i < Frames.Length; ++i)
            {
                // Keeps indices 0, 2, 4 and so on, and halving FramesPerSecond keeps the duration
                // close: 10 frames at 60 fps becomes 5 frames at 30 fps, about 0.17 s either way.
                if (i % 2 == 0)
                {
                    updateFrames.Add(Frames[i]);
                }
            }
            Frames = updateFrames.ToArray();
            FramesPerSecond *= 0.5f;
            DropOddFrames = true;
        }
        #endregion

        #region Event listeners

        #endregion

        #region Coroutines

        #endregion
    }
}
