/*
 * Runs a dropped gem. It plays a drop sound and moves out from under UI and into the camera
 * bounds. It becomes grabbable after PickupDelay seconds and fades out and destroys itself if
 * never grabbed.
 */
using UnityEngine;
using System.Collections;

namespace ColonialDefense
{
    public class Gem : MonoBehaviour
    {
        public AnimationCurve FadeCurve;
        public float PickupDelay = 1f;

        private SpriteRenderer _sprite;
        public SpriteRenderer Glow;

        private bool _canGrab;

        /// <summary>
        /// Shared by all gems and looked up only while still null, so the scene search runs once
        /// rather than once per gem.
        /// </summary>
        private static CameraBounds _cameraBounds;

        public AudioClip[] DropSounds;

        private void Start()
        {
            _sprite = GetComponent<SpriteRenderer>();
            StartCoroutine(DelayCanGrab());
            StartCoroutine(FadeAndRemoveGem());

            if (_cameraBounds == null)
            {
                _cameraBounds = FindObjectOfType<CameraBounds>();
            }

            AudioUtilities.PlayRandom(DropSounds, 1f);

            // Make sure we did not spawn this gem behind a UI element.
            Vector3 position = transform.position;
            // The 0.25 radius treats the gem as a small circle, and any UI collider inside it
            // counts as covering the gem.
            Collider2D overlapping = Physics2D.OverlapCircle(position, 0.25f, LayerMasks.UI);
            if (overlapping == null)
            {
                // No UI. Now check if we are inside the camera bounds.
                if (_cameraBounds.CameraBound.Contains(position))
                {
                    return;
                }
            }


            // Step the object toward the center of the screen until it's outside the UI and inside the camera bounds.
            bool uiCheck = false;
            bool cameraBoundsCheck = false;
            // Each step moves one world unit toward the world origin, repeating until both checks
            // pass in the same step.
            Vector3 direction = Vector3.zero - position;
            direction.Normalize();
            while (!uiCheck || !cameraBoundsCheck)
            {
                position += direction;

                uiCheck = Physics2D.OverlapCircle(position, 0.25f, LayerMasks.UI) == null;
                cameraBoundsCheck = _cameraBounds.CameraBound.Contains(position) ;
            }
            transform.position = position;
        }

        public void Grab()
        {
            // Grabs during the first PickupDelay seconds are ignored and the gem stays.
            if (!_canGrab)
            {
                return;
            }

            ScoreManager.Instance.GrabGem();
            Destroy(gameObject);
        }

        private IEnumerator DelayCanGrab()
        {
            yield return new WaitForSeconds(PickupDelay);
            _canGrab = true;
        }

        private IEnumerator FadeAndRemoveGem()
        {
            float time = 0f;
            float alpha = 1f;

            // Runs each frame until the curve drops to 0.01 or below. For example, a curve
            // reaching zero at 3 s removes the gem after about 3 s.
            while (alpha > 0.01f)
            {
                time += Time.deltaTime;
                alpha = FadeCurve.Evaluate(time);
                _sprite.color = new Color(1, 1, 1, alpha);
                Glow.color = new Color(1, 1, 1, alpha);
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
