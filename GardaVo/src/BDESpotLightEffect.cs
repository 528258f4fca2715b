/*
 * Wraps the spot-light shader: LoadContent loads the compiled effect and caches a handle to each
 * of its parameters in a public field, callers write light, camera and shadow values through those
 * handles, and Apply commits them. LoadContent must run first; until then every field is null and
 * Apply throws.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    public class BDESpotLightEffect
    {
        private Effect spotLightEffect;

        public EffectParameter ColorMap;
        public EffectParameter NormalMap;
        public EffectParameter DepthMap;
        public EffectParameter World;
        public EffectParameter View;
        public EffectParameter Projection;
        public EffectParameter LightPosition;
        public EffectParameter Color;
        public EffectParameter LightRadius;
        public EffectParameter LightDirection;
        public EffectParameter LightInnerCosine;
        public EffectParameter LightOuterCosine;
        public EffectParameter LightIntensity;
        public EffectParameter CameraPosition;
        public EffectParameter InvertViewProjection;
        public EffectParameter HalfPixel;
        public EffectParameter CastsShadows;
        public EffectParameter LightViewProjection;
        public EffectParameter ShadowMap;
        public EffectParameter ShadowMapSize;
        public EffectParameter DepthBias;
        public EffectParameter ShadeReductionPercentage;
        public EffectParameter NumberOfSamples;

        public void LoadContent(BDELevel level)
        {
            // The path climbs out of the content manager's root with "..", so the effect is read
            // from a sibling content folder rather than from the level's own root.
            spotLightEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\SpotLight");
                
            // Lookups use the shader's own parameter names, which differ from the field names in
            // case and wording; a name the effect does not declare yields a null handle.
            ColorMap        = spotLightEffect.Parameters["colorMap"];
            NormalMap       = spotLightEffect.Parameters["normalMap"];
            DepthMap        = spotLightEffect.Parameters["depthMap"];

            World           = spotLightEffect.Parameters["World"];
            View            = spotLightEffect.Parameters["View"];
            Projection      = spotLightEffect.Parameters["Projection"];
            LightPosition   = spotLightEffect.Parameters["lightPosition"];
            Color           = spotLightEffect.Parameters["Color"];
            LightRadius     = spotLightEffect.Parameters["lightRadius"];

            LightDirection      = spotLightEffect.Parameters["lightDirection"];
            // These two fields hold the handles for the shader parameters named as cone angles;
            // the form of value they expect is set by the shader, not by these field names.
            LightInnerCosine    = spotLightEffect.Parameters["LightInnerConeAngle"];
            LightOuterCosine    = spotLightEffect.Parameters["LightOuterConeAngle"];
            LightIntensity      = spotLightEffect.Parameters["LightIntensity"];

            CameraPosition  = spotLightEffect.Parameters["cameraPosition"];
            InvertViewProjection = spotLightEffect.Parameters["InvertViewProjection"];
            HalfPixel       = spotLightEffect.Parameters["halfPixel"];

            CastsShadows        = spotLightEffect.Parameters["CastsShadows"];
            LightViewProjection = spotLightEffect.Parameters["lightViewProjection"];
            ShadowMap           = spotLightEffect.Parameters["ShadowMap"];
            ShadowMapSize       = spotLightEffect.Parameters["ShadowMapSize"];
            DepthBias           = spotLightEffect.Parameters["DepthBias"];
            ShadeReductionPercentage = spotLightEffect.Parameters["ShadeReductionPercentage"];
            NumberOfSamples = spotLightEffect.Parameters["NumberOfSamples"];
        }

        public void UnloadContent()
        {
        }

        public void Apply()
        {
            // Only technique 0, pass 0 is used; parameter values written after this call reach the
            // device only when Apply runs again, so set them first, then Apply, then draw.
            spotLightEffect.Techniques[0].Passes[0].Apply();
        }
    }
}
