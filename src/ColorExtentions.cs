/*
 * Rotates a colour's hue by converting RGB to HSV, adding the shift to the hue and converting
 * back, leaving saturation, value and alpha unchanged.
 */
using UnityEngine;

namespace ColonialDefense
{
    public static class ColorExtentions
    {
        /// <summary>
        /// Turns the hue by shift (1 is a full turn), keeping saturation, value and alpha.
        /// </summary>
        public static Color HueShift(this Color c, float shift)
        {
            float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
            float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
            float delta = max - min;
            float hue = 0f;
            // A grey colour (delta 0) keeps hue 0 and has saturation 0, so shifting it returns the
            // same grey.
            if (delta > 0f)
            {
                if (max == c.r)
                    hue = (c.g - c.b) / delta;
                else if (max == c.g)
                    hue = 2f + (c.b - c.r) / delta;
                else
                    hue = 4f + (c.r - c.g) / delta;
            }
            // Hue goes from sixths to a 0..1 turn and wraps. Red (0) shifted by 0.5 gives 0.5:
            // sector 3 with f 0 gives (p, q, max) = (0, 1, 1), which is cyan. A shift of -0.25
            // gives -0.25, which Floor wraps to 0.75.
            hue = hue / 6f + shift;
            hue -= Mathf.Floor(hue);

            float saturation = max > 0f ? delta / max : 0f;
            float sector = hue * 6f;
            // The % 6 catches a hue that rounds up to exactly 1 after the wrap, which would
            // otherwise give sector 6.
            int i = (int)sector % 6;
            float f = sector - (int)sector;
            float p = max * (1f - saturation);
            float q = max * (1f - saturation * f);
            float t = max * (1f - saturation * (1f - f));
            switch (i)
            {
                case 0: return new Color(max, t, p, c.a);
                case 1: return new Color(q, max, p, c.a);
                case 2: return new Color(p, max, t, c.a);
                case 3: return new Color(p, q, max, c.a);
                case 4: return new Color(t, p, max, c.a);
                default: return new Color(max, p, q, c.a);
            }
        }
    }
}
