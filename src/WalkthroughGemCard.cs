/*
 * Places a gem tutorial card beside a gem on screen. The signs of the gem's world position pick
 * which text and arrow are shown and which way the card is pushed. The push is scaled from a
 * 1280x800 reference to the current screen size.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class WalkthroughGemCard : WalkthoughTutorialCard
    {
        public GameObject TopText;
        public GameObject BottomText;
        public GameObject TopLeftArrow;
        public GameObject TopRightArrow;
        public GameObject BottomLeftArrow;
        public GameObject BottomRightArrow;

        public Vector3 ScreenSpaceOffset;

        public WalkthoughTutorialCard OpenAt(Vector3 gemPosition)
        {
            Open();
            var rect = GetComponent<RectTransform>();
            var offset = Vector3.zero;
            float referenceWidth = 1280.0f;
            float referenceHeight = 800.0f;
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float wscale = (screenWidth / referenceWidth);
            float hscale = (screenHeight / referenceHeight);
            // Example: a gem at (-2,-1) shows TopText and BottomLeftArrow with offset (1,1), which
            // pushes the card up and to the right of the gem.
            if (gemPosition.y < 0.0f)
            {
                TopText.SetActive(true);
                offset.y = 1.0f;
                if (gemPosition.x < 0.0f)
                {
                    BottomLeftArrow.SetActive(true);
                    offset.x = 1.0f;
                }
                else
                {
                    BottomRightArrow.SetActive(true);
                    offset.x = -1.0f;
                }
            }
            else
            {
                BottomText.SetActive(true);
                offset.y = -1.0f;
                if (gemPosition.x < 0.0f)
                {
                    TopLeftArrow.SetActive(true);
                    offset.x = 1.0f;
                }
                else
                {
                    TopRightArrow.SetActive(true);
                    offset.x = -1.0f;
                }
            }
            var displayPos = Camera.main.WorldToScreenPoint(gemPosition);
            // Scale multiplies each component separately, and offset.z is 0, so the depth part of
            // ScreenSpaceOffset is dropped; on a 1920x1080 screen an offset of (100,50) becomes
            // (150,67.5).
            Vector3 screenOffset = Vector3.Scale(ScreenSpaceOffset, offset);
            screenOffset.x *= wscale;
            screenOffset.y *= hscale;
            displayPos += screenOffset;
            rect.position = displayPos;
            return this;
        }
    }
}
