#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Base of every light: alive, visible and dirty flags, direction and position, and an optional
    /// square shadow map of ShadowMapSize with its light view-projection.
    /// </summary>
    public class BDELight
    {
        public bool IsAlive = true;
        public bool Collides;
        public bool Dirty = true;
        public bool ShadowOn;
        public bool ShadowMapDrawn;
        public int ShadowMapSize;
        public Matrix LightViewProjection;
        public Vector3 LightDirection = Vector3.Down;
        public float DepthBias;
        public float ShadeReductionPercentage;
        public float NumberOfSamples;
        protected RenderTarget2D shadowMap;

        public BDELight() { }

        public BDELight(int ShadowMapSize) { this.ShadowMapSize = ShadowMapSize; }

        public virtual Vector3 LightPosition { get; set; }
        public RenderTarget2D ShadowMap { get { return shadowMap; } }

        /// <summary>
        /// Only lights with a shadow map cast shadows, so point lights never do.
        /// </summary>
        public bool DrawShadows { get { return ShadowOn && shadowMap != null && !(this is BDEPointLight); } }

        /// <summary>
        /// Turns world space into the light's space, looking along LightDirection. Straight up or
        /// down is nudged off the up vector.
        /// </summary>
        public Matrix LightRotation
        {
            get
            {
                Vector3 direction = LightDirection;
                if (direction.X == 0 && direction.Z == 0)
                    direction.X = 0.001f;
                return Matrix.CreateLookAt(Vector3.Zero, direction, Vector3.Up);
            }
        }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) { }

        public virtual void LoadContent()
        {
            if (ShadowMapSize > 0 && shadowMap == null)
                shadowMap = new RenderTarget2D(GalnoTroGame.GraphicsDeviceService.GraphicsDevice, ShadowMapSize, ShadowMapSize,
                    false, SurfaceFormat.Single, DepthFormat.Depth24);
            ShadowMapDrawn = false;
        }

        public virtual void UnloadContent()
        {
            if (shadowMap != null)
                shadowMap.Dispose();
            shadowMap = null;
        }
    }
}
