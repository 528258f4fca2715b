#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A level object drawn from a model: SKELETON, to be completed.
    /// </summary>
    public class BDEPawn : BDELevelObject
    {
        /// <summary>
        /// Cached handles of one model effect's parameters and techniques.
        /// </summary>
        public class GeneralEffParam
        {
            public EffectTechnique InstancedDraw;
            public EffectParameter World, View, Projection, SpecularIntensity, SpecularPower, UseNormalMap, DrawNormals;
        }

        protected internal Model model;
        protected internal BDEAnimationPlayer animationPlayer1, animationPlayer2, animationPlayer3;
        protected internal Matrix[] nonAnimatedBoneTransform;
        protected internal Dictionary<Effect, GeneralEffParam> parameters = new Dictionary<Effect, GeneralEffParam>();

        public bool Loaded;
        public string AssetName;
        public BDEOctreeLeaf MyLeaf;
        public bool CastsShadow;
        public bool Instance;
        public bool UseNormalMap;
        public bool DrawNormals;
        public float SpecularIntensity;
        public float SpecularPower;
        public float BlendWeight = 1;
        public Vector3 Scale = Vector3.One;
        public Vector3 InitialPositionalOffset;

        public BDEPawn(string objectName) : this(objectName, BoundingType.AxisAlignedBox, false) { }

        public BDEPawn(string objectName, BoundingType type) : this(objectName, type, false) { }

        public BDEPawn(string objectName, BoundingType type, bool PersistAssetsAcrossLevels)
            : base(type)
        {
            AssetName = objectName;
        }

        public Matrix World { get { throw new NotImplementedException(); } }
        public BoundingBox AABoundingBox { get { throw new NotImplementedException(); } }
        public BoundingSphere BoundingSphere { get { throw new NotImplementedException(); } }
        public BDEObjectOrientedBoundingBox OOBoundingBox { get { throw new NotImplementedException(); } }

        public void SetAABoundingBox(BoundingBox box) { throw new NotImplementedException(); }
        public void SetBoundingSphere(BoundingSphere sphere) { throw new NotImplementedException(); }
        public void SetOOBoundingBox(BDEObjectOrientedBoundingBox box) { throw new NotImplementedException(); }

        public virtual void LoadContent() { throw new NotImplementedException(); }
        public virtual void UnloadContent() { throw new NotImplementedException(); }
        public void SetVariables() { throw new NotImplementedException(); }
        public void Draw(GameTime gameTime) { throw new NotImplementedException(); }
        public void DrawShadows(ref Matrix lightViewProjection) { throw new NotImplementedException(); }
        public void PlayCue(string cueName) { throw new NotImplementedException(); }
        public void PlayCue(string cueName, ref Cue cue) { throw new NotImplementedException(); }
    }
}
