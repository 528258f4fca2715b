using System;
using Microsoft.Xna.Framework.Graphics;

namespace GardaVo
{
    /// <summary>
    /// Plain settings holder; the constructors store values without range checks.
    /// </summary>
    public class BDEBloomSettings
    {
        // Controls how bright a pixel needs to be before it will bloom.
        // Zero makes everything bloom equally, while higher values select
        // only brighter colors. Somewhere between 0.25 and 0.5 is good.
        public float BloomThreshold = 0.25f;

        // Controls how much blurring is applied to the bloom image.
        // The typical range is from 1 up to 10 or so.
        public float BlurAmount = 4;

        // Controls the amount of the bloom and base images that
        // will be mixed into the final scene. Range 0 to 1.
        public float BloomIntensity = 1.25f;
        public float BaseIntensity = 1;


        // Independently control the color saturation of the bloom and
        // base images. Zero is totally desaturated, 1.0 leaves saturation
        // unchanged, while higher values increase the saturation level.
        public float BloomSaturation = 1;
        public float BaseSaturation = 1;

        /// <summary>
        /// Keeps the defaults: threshold 0.25, blur 4, bloom intensity 1.25, base intensity 1, both
        /// saturations 1.
        /// </summary>
        public BDEBloomSettings()
        {
        }

        /// <summary>
        /// Argument order matches the field declaration order.
        /// </summary>
        public BDEBloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;

        }
    }
}
