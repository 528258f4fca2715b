#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Base of every light: SKELETON, to be completed.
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
        public bool DrawShadows { get { throw new NotImplementedException(); } }
        public Matrix LightRotation { get { throw new NotImplementedException(); } }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) { }
        public virtual void LoadContent() { throw new NotImplementedException(); }
        public virtual void UnloadContent() { throw new NotImplementedException(); }
    }
}
