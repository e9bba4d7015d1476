/*
 * Plays frame sequences from SpriteAnimation components on this object and its children, driving
 * the SpriteRenderer one coroutine at a time. PlayAnimation restarts from time zero, while
 * TransitionAnimation swaps sequences but keeps the current playback time. TransistionAtEnd queues
 * a sequence to start when the current one ends or completes a loop. Each coroutine advances
 * _playbackTime and calls a frame-update method, which flags _hasReachedEnd and resets the time
 * when frames run out. The coroutine then raises OnAnimationEnd or OnAnimationLoop and starts any
 * queued sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteAnimator : MonoBehaviour
    {
        #region Inspector props

        public SpriteAnimation AutoPlay;
        public bool FrameBlending;
        public float PlaybackRate = 1f;

        #endregion

        #region Private props

        private SpriteRenderer _sprite;
        /// <summary>
        /// Shader property ID for the second texture used in blended playback, looked up once in
        /// Awake.
        /// </summary>
        private int _frame2TextureID;
        private Material _targetMaterial;
        private SpriteAnimation _currentAnimation;
        private float _playbackTime;

        /// <summary>
        /// Animation queued by TransistionAtEnd. A later call replaces it, and it is cleared once
        /// it starts.
        /// </summary>
        private SpriteAnimation _pendingTransistion;

        /// <summary>
        /// Keyed by AnimationName. If two components share a name, the one found last wins.
        /// </summary>
        private Dictionary<string, SpriteAnimation> _animationsByName;

        /// <summary>
        /// Set by the frame-update methods when playback passes the last frame, and read by the
        /// coroutines to end or wrap playback.
        /// </summary>
        private bool _hasReachedEnd;

        #endregion

        #region Event handlers

        public event Action<string> OnAnimationEnd;
        public event Action<string> OnAnimationLoop;

        #endregion

        #region Constructors

        #endregion

        #region Public getters

        #endregion

        #region Lifetime methods

        private void Awake()
        {
            _sprite = GetComponent<SpriteRenderer>();
            _frame2TextureID = Shader.PropertyToID("_frame2");

            _pendingTransistion = null;

            _animationsByName = new Dictionary<string, SpriteAnimation>();

            // Built in Awake, ahead of this object's Start, so AutoPlay and name lookups find the
            // table ready.
            SpriteAnimation[] animations = GetComponentsInChildren<SpriteAnimation>();
            foreach (SpriteAnimation animation in animations)
            {
                _animationsByName[animation.AnimationName] = animation;
            }
        }

        private void Start()
        {
            if (AutoPlay != null)
            {
                PlayAnimation(AutoPlay);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Restarts the AutoPlay sequence from its first frame, and does nothing when none is set.
        /// </summary>
        public void Replay()
        {
            if (AutoPlay != null)
            {
                PlayAnimation(AutoPlay);
            }
        }

        public bool IsPlaying { get; private set; }

        public SpriteAnimation CurrentAnimation
        {
            get { return _currentAnimation; }
        }

        /// <summary>
        /// Clears the previously playing animation and plays from the beginning.
        /// </summary>
        public void PlayAnimation(SpriteAnimation animation)
        {
            if (animation == null)
            {
                return;
            }

            _currentAnimation = animation;
            _playbackTime = 0f;

            // Stops the previous playback coroutine so only one advances _playbackTime at a time.
            StopAllCoroutines();
            _hasReachedEnd = false;

            if (animation.IsLooped)
            {
                StartCoroutine(PlayAnimationLooping());
            }
            else
            {
                StartCoroutine(PlayAnimationOnce());
            }
        }

        public void PlayAnimation(string animationName)
        {
            SpriteAnimation animation;
            // Unknown names are ignored, leaving the current animation playing.
            if (_animationsByName.TryGetValue(animationName, out animation))
            {
                PlayAnimation(animation);
            }
        }

        public SpriteAnimation FindAnimation(string animationName)
        {
            SpriteAnimation animation = null;
            // Returns null for an unknown name.
            _animationsByName.TryGetValue(animationName, out animation);

            return animation;
        }

        /// <summary>
        /// Transitions to a new animation without clearing previous information about the 'next' frame.
        /// Useful for transitions between animations where prior (e.g. Idle to Active) where the loop cycle contains the same
        /// art for the last frame as the first.
        /// </summary>
        public void TransitionAnimation(SpriteAnimation animation)
        {
            // _playbackTime is not reset, so the new sequence picks up at the same time offset. At
            // 0.1 s and 10 frames per second it starts on frame 1.
            _currentAnimation = animation;
            StopAllCoroutines();
            _hasReachedEnd = false;

            if (animation.IsLooped)
            {
                StartCoroutine(PlayAnimationLooping());
            }
            else
            {
                StartCoroutine(PlayAnimationOnce());
            }
        }

        public void TransitionAnimation(string animationName)
        {
            SpriteAnimation animation;
            if (_animationsByName.TryGetValue(animationName, out animation))
            {
                TransitionAnimation(animation);
            }
        }

        public void TransistionAtEnd(SpriteAnimation animation)
        {
            // _currentAnimation is null before anything plays and after a one-shot animation has
            // ended. In those cases the request plays at once.
            if (_currentAnimation == null)
            {
                // Not playing, just play the requested animation
                PlayAnimation(animation);
                return;
            }
            // Replaces any earlier queued animation, so only the latest request runs.
            _pendingTransistion = animation;
        }

        public void TransistionAtEnd(string animationName)
        {
            SpriteAnimation animation;
            if (_animationsByName.TryGetValue(animationName, out animation))
            {
                TransistionAtEnd(animation);
            }
        }

        #endregion

        #region Private methods

        private void UpdateArtFrame()
        {
            // The frame index is elapsed time times rate, rounded to nearest. At 12 frames per
            // second and 0.2 s, 2.4 rounds to frame 2.
            float frame = _playbackTime * _currentAnimation.FramesPerSecond;
            int roundedFrame = Mathf.RoundToInt(frame);
            if (roundedFrame < 0) roundedFrame = 0;
            // Past the end the last frame stays shown and time resets to 0, which is what lets a
            // looping sequence wrap. For example, 4 frames at 10 frames per second end once time
            // reaches 0.35 s, where 3.5 rounds to index 4.
            if (roundedFrame >= _currentAnimation.Frames.Length)
            {
                _sprite.sprite = _currentAnimation.Frames[_currentAnimation.Frames.Length - 1];
                _hasReachedEnd = true;
                _playbackTime = 0f;
                return;
            }           

            if (_sprite != null)
            {
                _sprite.sprite = _currentAnimation.Frames[roundedFrame];
            }
        }

        private void UpdateArtFrameBlended()
        {
            float frame = _playbackTime * _currentAnimation.FramesPerSecond;
            // Calculate blend between frame1 and frame2
            int frame1 = Mathf.FloorToInt(frame);
            frame = frame - frame1;
            int frame2 = frame1 + 1;

            // Ends as soon as there is no next frame to blend toward. With 4 frames at 10 frames
            // per second, 0.3 s gives frame1 3 and frame2 4, past the last index 3.
            if (frame2 > _currentAnimation.Frames.Length - 1)
            {
                _sprite.sprite = _currentAnimation.Frames[_currentAnimation.Frames.Length - 1];
                _sprite.material.SetTexture(_frame2TextureID, _currentAnimation.Frames[_currentAnimation.Frames.Length - 1].texture);
                _hasReachedEnd = true;
                _playbackTime = 0f;
                return;
            }
            
            _sprite.sprite = _currentAnimation.Frames[frame1];
            _sprite.material.SetTexture(_frame2TextureID, _currentAnimation.Frames[frame2].texture);
        }

        private void Update()
        {
        }

#endregion

#region Event listeners

#endregion

#region Coroutines

        private IEnumerator PlayAnimationOnce()
        {
            while (!_hasReachedEnd)
            {
                // PlaybackRate scales every animation this component plays, so a rate of 2 halves
                // each sequence's duration.
                _playbackTime += Time.deltaTime * PlaybackRate;

                if (FrameBlending)
                {
                    UpdateArtFrameBlended();
                }
                else
                {
                    UpdateArtFrame();
                }

                // Current is cleared before the end callbacks, so an animation they start stays
                // current; the queued animation starts after them.
                if (_hasReachedEnd)
                {
                    string endedName = _currentAnimation.AnimationName;
                    _currentAnimation = null;
                    if (OnAnimationEnd != null)
                    {
                        OnAnimationEnd(endedName);
                    }
                    // The queued animation starts from time zero through PlayAnimation, and only
                    // then is the queue cleared.
                    if (_pendingTransistion != null)
                    {
                        // Do we have a new animation waiting to transition after this one?
                        PlayAnimation(_pendingTransistion);
                        _pendingTransistion = null;
                        yield break;
                    }
                    yield break;
                }
                yield return null;
            }
        }

        private IEnumerator PlayAnimationLooping()
        {
            while (true)
            {
                _playbackTime += Time.deltaTime * PlaybackRate;

                if (FrameBlending)
                {
                    UpdateArtFrameBlended();
                }
                else
                {
                    UpdateArtFrame();
                }

                if (_hasReachedEnd)
                {
                    // Cleared at once so the loop keeps running. The frame update already reset
                    // the time, so the next tick starts again near frame 0.
                    _hasReachedEnd = false;
                    if (OnAnimationLoop != null)
                    {
                        // Raised once per completed cycle, before any queued animation replaces
                        // this one.
                        OnAnimationLoop(_currentAnimation.AnimationName);
                    }
                    // A queued animation therefore waits for the current cycle to finish rather
                    // than cutting it short.
                    if (_pendingTransistion != null)
                    {
                        // Do we have a new animation waiting to transition after this one?
                        PlayAnimation(_pendingTransistion);
                        _pendingTransistion = null;
                        yield break;
                    }
                }

                yield return null;
            }
        }

#endregion
    }
}
