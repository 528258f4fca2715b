/*
 * Wraps the point-light effect. LoadContent loads it through the level's ContentManager and caches
 * its named parameters in public fields. Callers set values on those fields, then call Apply to
 * bind the first pass of the first technique before drawing. LoadContent must run before any field
 * is used or Apply is called.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDEPointLightEffect
    {
        Effect pointLightEffect;
        public EffectParameter ColorMap;
        public EffectParameter NormalMap;
        public EffectParameter DepthMap;

        public EffectParameter World;
        public EffectParameter View;
        public EffectParameter Projection;

        public EffectParameter LightPosition;
        public EffectParameter Color;

        public EffectParameter LightRadius;
        public EffectParameter LightIntensity;

        public EffectParameter CameraPosition;
        public EffectParameter InvertViewProjection;
        public EffectParameter HalfPixel;

        public void LoadContent(BDELevel level)
        {   
            //load effect
            pointLightEffect = level.ContentManager.Load<Effect>(@"..\GardaVo2Content\Effects\PointLight");

            //grab all parameters
            ColorMap = pointLightEffect.Parameters["colorMap"];
            // The field names differ in case from the effect's names, as ColorMap reads
            // "colorMap"; each string must match the effect file exactly.
            NormalMap = pointLightEffect.Parameters["normalMap"];
            DepthMap = pointLightEffect.Parameters["depthMap"];
            World = pointLightEffect.Parameters["World"];
            View = pointLightEffect.Parameters["View"];
            Projection = pointLightEffect.Parameters["Projection"];
            LightPosition = pointLightEffect.Parameters["lightPosition"];
            Color = pointLightEffect.Parameters["Color"];
            LightRadius = pointLightEffect.Parameters["lightRadius"];
            LightIntensity = pointLightEffect.Parameters["lightIntensity"];
            CameraPosition = pointLightEffect.Parameters["cameraPosition"];
            InvertViewProjection = pointLightEffect.Parameters["InvertViewProjection"];
            HalfPixel = pointLightEffect.Parameters["halfPixel"];
        }
        /// <summary>
        /// Nothing to release here; the effect belongs to the level's ContentManager.
        /// </summary>
        public void UnloadContent()
        {
        }

        /// <summary>
        /// Set every parameter first; a value changed after Apply reaches the device only on the
        /// next Apply.
        /// </summary>
        public void Apply()
        {
            pointLightEffect.Techniques[0].Passes[0].Apply();
        }

        public BDEPointLightEffect()
        {
        }
    }
}
