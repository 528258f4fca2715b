#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A GPU particle system. SKELETON, to be completed.
    /// </summary>
    public class BDEParticle : BDELevelObject
    {
        protected BDEParticleSettings settings = new BDEParticleSettings();

        public BDEParticle() { }

        public BDEParticleSettings Settings { get { return settings; } }

        public void LoadContent(BDELevel level) { throw new NotImplementedException(); }
        public void Initialize() { }
        public void UnloadContent() { throw new NotImplementedException(); }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) { throw new NotImplementedException(); }
        public virtual void CreateMoreParticles(GameTime gameTime) { }
        public void AddParticle(Vector3 position, Vector3 velocity) { throw new NotImplementedException(); }
        public void Draw(GameTime gameTime, Texture2D lightMap) { throw new NotImplementedException(); }
    }
}
