using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GardaVo
{
    /// <summary>
    /// A clss to store the parameters needed by the directional light shader
    /// as well as methods to load parameters and unload parameters
    /// </summary>
    public class BDEDirectionalLightEffect
    {
        /// <summary>
        /// Effect containing the shader to apply
        /// </summary>
        Effect directionalLightEffect;

        /// <summary>
        /// Color render target
        /// </summary>
        public EffectParameter ColorMap;
        /// <summary>
        /// Normal Map render target
        /// </summary>
        public EffectParameter NormalMap;
        /// <summary>
        /// Depth Map render target
        /// </summary>
        public EffectParameter DepthMap;
        /// <summary>
        /// The direction the light is pointing
        /// </summary>
        public EffectParameter LightDirection;
        /// <summary>
        /// The 0-1 color of the light
        /// </summary>
        public EffectParameter Color;
        /// <summary>
        /// The position of the camera
        /// </summary>
        public EffectParameter CameraPosition;
        /// <summary>
        /// The inverse view projection of the camera
        /// </summary>
        public EffectParameter InvertViewProjection;
        /// <summary>
        /// A Half pixel correction, needed to correctly sample the render targets
        /// </summary>
        public EffectParameter HalfPixel;
        /// <summary>
        /// A boolean representing whether or not the light casts shadows
        /// </summary>
        public EffectParameter CastsShadows;
        /// <summary>
        /// The shadow maps ViewProjection matrix of the perspective of the light
        /// </summary>
        public EffectParameter LightViewProjection;
        /// <summary>
        /// The shadow map render target
        /// </summary>
        public EffectParameter ShadowMap;
        /// <summary>
        /// The shadow maps render target size
        /// </summary>
        public EffectParameter ShadowMapSize;
        /// <summary>
        /// The shadow maps depth bias, used to fight shadow acne
        /// </summary>
        public EffectParameter DepthBias;
        /// <summary>
        /// The percentage to reduce shadows from 0-100
        /// </summary>
        public EffectParameter ShadeReductionPercentage;
        /// <summary>
        /// The number of samples for percentage closer filtering (PCF)
        /// </summary>
        public EffectParameter NumberOfSamples;
        /// <summary>
        /// Initializes the parameters like render targets
        /// </summary>
        /// <param name="level">The active level</param>
        public void LoadContent(BDELevel level)
        {
            
            // LoadContent must run before Apply or before any parameter is used. The path is
            // relative to the level's content root, and that ContentManager owns the loaded
            // effect.
            directionalLightEffect = level.ContentManager.Load<Effect>(@"..\GardaVo2Content\Effects\DirectionalLight");
            // Each name must match the shader's parameter exactly, including its mixed casing. The
            // collection gives null for a name the effect lacks.
            ColorMap = directionalLightEffect.Parameters["colorMap"];
            NormalMap = directionalLightEffect.Parameters["normalMap"];
            DepthMap = directionalLightEffect.Parameters["depthMap"];

            LightDirection = directionalLightEffect.Parameters["lightDirection"];
            Color = directionalLightEffect.Parameters["Color"];
            CameraPosition = directionalLightEffect.Parameters["cameraPosition"];

            InvertViewProjection = directionalLightEffect.Parameters["InvertViewProjection"];
            HalfPixel = directionalLightEffect.Parameters["halfPixel"];

            CastsShadows = directionalLightEffect.Parameters["CastsShadows"];
            LightViewProjection = directionalLightEffect.Parameters["lightViewProjection"];
            ShadowMap = directionalLightEffect.Parameters["ShadowMap"];
            ShadowMapSize = directionalLightEffect.Parameters["ShadowMapSize"];
            DepthBias = directionalLightEffect.Parameters["DepthBias"];
            ShadeReductionPercentage = directionalLightEffect.Parameters["ShadeReductionPercentage"];
            NumberOfSamples = directionalLightEffect.Parameters["NumberOfSamples"];
        }
        /// <summary>
        /// Nothing is released here; the effect stays with the ContentManager that loaded it.
        /// </summary>
        public void UnloadContent()
        {
            
        }
        /// <summary>
        /// Applys the shader
        /// </summary>
        public void Apply()
        {
            // Only the first pass of the first technique is applied. Parameter values must be set
            // before this call to take effect in this draw.
            directionalLightEffect.Techniques[0].Passes[0].Apply();
        }
    }
}
