using UnityEngine;
using System;

namespace ColonialDefense
{
    /// <summary>
    /// A colour fade over the whole screen, set up in the inspector and played by
    /// FullscreenEffectController.
    /// </summary>
    [Serializable]
    public class FullscreenEffect
    {
        public AnimationCurve Curve;
        public Color Color1;
        public Color Color2;
        public float Duration;

        public void Play()
        {
            FullscreenEffectController.Instance.PlayBasicEffect(this);
        }
    }
}
