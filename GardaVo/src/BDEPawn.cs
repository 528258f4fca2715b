#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A level object drawn from a model. Its bounding volumes are kept in model space (upright,
    /// after the initial rotation, before Scale) and placed in the world on demand, so they always
    /// follow Position, Scale and Orientation.
    /// </summary>
    public class BDEPawn : BDELevelObject
    {
        /// <summary>
        /// Cached handles of one model effect's parameters and techniques.
        /// </summary>
        public class GeneralEffParam
        {
            public EffectTechnique InstancedDraw, StaticDraw, SkinnedDraw, StaticShadow, SkinnedShadow;
            public EffectParameter World, View, Projection, SpecularIntensity, SpecularPower, UseNormalMap, DrawNormals, Bones, LightViewProjection;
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

        private readonly bool persistAssets;
        private readonly AudioEmitter emitter = new AudioEmitter();

        /// <summary>
        /// Volumes the game set explicitly; the others are derived from them or from the model.
        /// </summary>
        private BoundingBox? setBox;
        private BoundingSphere? setSphere;
        private BDEObjectOrientedBoundingBox? setOOBox;
        private BoundingBox localBox = new BoundingBox(new Vector3(float.NaN), new Vector3(float.NaN));
        private BoundingSphere localSphere;
        private BDEObjectOrientedBoundingBox localOOBox;
        private Vector3[] corners = new Vector3[8];
        private Matrix[] blendedBones, addedBones, addedWorld;
        private static readonly Matrix[] restBones = CreateRestBones();

        public BDEPawn(string objectName) : this(objectName, BoundingType.AxisAlignedBox, false) { }

        public BDEPawn(string objectName, BoundingType type) : this(objectName, type, false) { }

        public BDEPawn(string objectName, BoundingType type, bool PersistAssetsAcrossLevels)
            : base(type)
        {
            AssetName = objectName;
            persistAssets = PersistAssetsAcrossLevels;
            // Rays and frusta are query shapes only; as a pawn's own shape they would never be
            // drawn or collide.
            if (type == BoundingType.Ray || type == BoundingType.Frustum)
                boundingType = BoundingType.AxisAlignedBox;
        }

        private static Matrix[] CreateRestBones()
        {
            Matrix[] bones = new Matrix[32];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            return bones;
        }

        private Matrix InitialRotation
        {
            get { return Matrix.CreateFromYawPitchRoll(InitialYaw, InitialPitch, InitialRoll); }
        }

        /// <summary>
        /// Places model-space volumes: Scale, then Orientation, then the position plus offset.
        /// </summary>
        private Matrix Placement(Vector3 atPosition)
        {
            return Matrix.CreateScale(Scale) * Orientation * Matrix.CreateTranslation(atPosition + InitialPositionalOffset);
        }

        public Matrix World
        {
            get { return Matrix.CreateScale(Scale) * InitialRotation * Orientation * Matrix.CreateTranslation(Position + InitialPositionalOffset); }
        }

        public BoundingBox AABoundingBox { get { return GetAABoundingBox(Position); } }
        public BoundingSphere BoundingSphere { get { return GetBoundingSphere(Position); } }
        public BDEObjectOrientedBoundingBox OOBoundingBox { get { return GetOOBoundingBox(Position); } }

        public override BoundingBox GetAABoundingBox(Vector3 atPosition)
        {
            if (float.IsNaN(localBox.Min.X))
                return localBox;
            Vector3[] points = new Vector3[8];
            localBox.GetCorners(points);
            Matrix m = Placement(atPosition);
            Vector3.Transform(points, ref m, points);
            return BoundingBox.CreateFromPoints(points);
        }

        public override BoundingSphere GetBoundingSphere(Vector3 atPosition)
        {
            float scale = Math.Max(Math.Abs(Scale.X), Math.Max(Math.Abs(Scale.Y), Math.Abs(Scale.Z)));
            return new BoundingSphere(Vector3.Transform(localSphere.Center, Placement(atPosition)), localSphere.Radius * scale);
        }

        public override BDEObjectOrientedBoundingBox GetOOBoundingBox(Vector3 atPosition)
        {
            Quaternion turn = Quaternion.CreateFromRotationMatrix(Orientation);
            return new BDEObjectOrientedBoundingBox(Vector3.Transform(localOOBox.Center, Placement(atPosition)),
                localOOBox.HalfExtent * Scale, Quaternion.Concatenate(localOOBox.Orientation, turn));
        }

        public void SetAABoundingBox(BoundingBox box) { setBox = box; UpdateLocalVolumes(); }
        public void SetBoundingSphere(BoundingSphere sphere) { setSphere = sphere; UpdateLocalVolumes(); }
        public void SetOOBoundingBox(BDEObjectOrientedBoundingBox box) { setOOBox = box; UpdateLocalVolumes(); }

        /// <summary>
        /// The box comes from the set box, else the oriented box, else the sphere, else the model;
        /// the sphere and oriented box not set follow the box. Without any source all stay NaN.
        /// </summary>
        private void UpdateLocalVolumes()
        {
            // The model's own sphere is kept: one rebuilt around its box would be √3 times as large.
            BoundingSphere? sphere = null;
            if (setBox.HasValue)
                localBox = setBox.Value;
            else if (setOOBox.HasValue)
                localBox = BoundingBox.CreateFromPoints(setOOBox.Value.GetCorners(corners));
            else if (setSphere.HasValue)
                localBox = BoundingBox.CreateFromSphere(setSphere.Value);
            else if (model != null)
            {
                sphere = new BoundingSphere();
                bool first = true;
                foreach (ModelMesh mesh in model.Meshes)
                {
                    BoundingSphere s = mesh.BoundingSphere.Transform(nonAnimatedBoneTransform[mesh.ParentBone.Index] * InitialRotation);
                    sphere = first ? s : BoundingSphere.CreateMerged(sphere.Value, s);
                    first = false;
                }
                localBox = BoundingBox.CreateFromSphere(sphere.Value);
            }
            else
                return;
            localSphere = setSphere ?? sphere ?? BoundingSphere.CreateFromBoundingBox(localBox);
            localOOBox = setOOBox ?? BDEObjectOrientedBoundingBox.CreateFromBoundingBox(localBox);
        }

        /// <summary>
        /// Loads the model through the game's content manager when it persists across levels, else
        /// through the level's; a model already loaded is kept.
        /// </summary>
        public virtual void LoadContent()
        {
            if (model == null)
            {
                ContentManager content = persistAssets ? GalnoTroGame.ContentManager : Level.ContentManager;
                model = content.Load<Model>(AssetName);
            }
            nonAnimatedBoneTransform = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(nonAnimatedBoneTransform);

            parameters.Clear();
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Effect e = part.Effect;
                    if (e == null || parameters.ContainsKey(e))
                        continue;
                    GeneralEffParam p = new GeneralEffParam();
                    p.InstancedDraw = e.Techniques["InstancedDraw"];
                    p.StaticDraw = e.Techniques["StaticDraw"];
                    p.SkinnedDraw = e.Techniques["SkinnedDraw"];
                    p.StaticShadow = e.Techniques["StaticShadow"];
                    p.SkinnedShadow = e.Techniques["SkinnedShadow"];
                    p.World = e.Parameters["World"];
                    p.View = e.Parameters["View"];
                    p.Projection = e.Parameters["Projection"];
                    p.SpecularIntensity = e.Parameters["SpecularIntensity"];
                    p.SpecularPower = e.Parameters["SpecularPower"];
                    p.UseNormalMap = e.Parameters["UseNormalMap"];
                    p.DrawNormals = e.Parameters["DrawNormals"];
                    p.Bones = e.Parameters["Bones"];
                    p.LightViewProjection = e.Parameters["LightViewProjection"];
                    parameters.Add(e, p);
                }
            }
            UpdateLocalVolumes();
            emitter.Position = Position;
            Loaded = true;
        }

        public virtual void UnloadContent()
        {
            if (persistAssets)
                return;
            model = null;
            parameters.Clear();
            Loaded = false;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            emitter.Position = Position;
            emitter.Forward = Orientation.Forward;
            emitter.Up = Orientation.Up;
        }

        /// <summary>
        /// The main slot's skin transforms, with the added slot layered on while it plays, moved
        /// toward the blended slot's by 1 - BlendWeight. Null for models without skinning; the
        /// rest pose while no clip plays.
        /// </summary>
        protected Matrix[] GetBones()
        {
            if (animationPlayer1 == null)
                return null;
            Matrix[] main = animationPlayer1.GetSkinTransforms();
            if (main == null)
                return restBones;
            if (animationPlayer2 != null && animationPlayer2.CurrentClip != null)
                main = LayerAddedAnimation(main.Length);
            Matrix[] blended = animationPlayer3 != null ? animationPlayer3.GetSkinTransforms() : null;
            if (blended == null || BlendWeight >= 1 || blended.Length != main.Length)
                return main;
            if (blendedBones == null || blendedBones.Length != main.Length)
                blendedBones = new Matrix[main.Length];
            for (int i = 0; i < main.Length; i++)
                blendedBones[i] = Matrix.Lerp(main[i], blended[i], 1 - BlendWeight);
            return blendedBones;
        }

        /// <summary>
        /// Each bone takes the main clip's transform (relative to its parent) with the added clip's
        /// change from the bind pose applied first; world and skin transforms then follow as
        /// BDEAnimationPlayer computes them, from the identity root the actor animates with.
        /// </summary>
        private Matrix[] LayerAddedAnimation(int count)
        {
            BDESkinningData data = (BDESkinningData)model.Tag;
            Matrix[] main = animationPlayer1.GetBoneTransforms(), added = animationPlayer2.GetBoneTransforms();
            if (addedBones == null || addedBones.Length != count)
            {
                addedBones = new Matrix[count];
                addedWorld = new Matrix[count];
            }
            for (int bone = 0; bone < count; bone++)
            {
                Matrix layered = added[bone] * Matrix.Invert(data.BindPose[bone]) * main[bone];
                addedWorld[bone] = bone == 0 ? layered : layered * addedWorld[data.SkeletonHierarchy[bone]];
                addedBones[bone] = data.InverseBindPose[bone] * addedWorld[bone];
            }
            return addedBones;
        }

        /// <summary>
        /// Pushes the values shared by every mesh of this pawn: camera, specular, flags and bones.
        /// </summary>
        public void SetVariables()
        {
            Matrix[] bones = GetBones();
            foreach (GeneralEffParam p in parameters.Values)
            {
                p.View.SetValue(GalnoTroGame.ActiveCamera.View);
                p.Projection.SetValue(GalnoTroGame.ActiveCamera.Projection);
                p.SpecularIntensity.SetValue(SpecularIntensity);
                p.SpecularPower.SetValue(SpecularPower);
                p.UseNormalMap.SetValue(UseNormalMap);
                p.DrawNormals.SetValue(DrawNormals);
                if (bones != null)
                    p.Bones.SetValue(bones);
            }
        }

        public void Draw(GameTime gameTime)
        {
            DrawModel(false);
            if (GalnoTroGame.ShowBoundingBoxes && Level != null && Level.debugDraw != null)
            {
                Level.debugDraw.Begin(GalnoTroGame.ActiveCamera.View, GalnoTroGame.ActiveCamera.Projection);
                Level.debugDraw.DrawWireBox(AABoundingBox, Color.Red);
                Level.debugDraw.End();
            }
        }

        public void DrawShadows(ref Matrix lightViewProjection)
        {
            foreach (GeneralEffParam p in parameters.Values)
                p.LightViewProjection.SetValue(lightViewProjection);
            DrawModel(true);
        }

        /// <summary>
        /// Skinned models take the pawn's world with their bones; static meshes their bone's
        /// absolute transform times the world.
        /// </summary>
        private void DrawModel(bool shadow)
        {
            if (model == null)
                return;
            Matrix[] bones = GetBones();
            if (shadow && bones != null)
                foreach (GeneralEffParam p in parameters.Values)
                    p.Bones.SetValue(bones);
            Matrix world = World;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    GeneralEffParam p = parameters[part.Effect];
                    if (bones != null)
                    {
                        part.Effect.CurrentTechnique = shadow ? p.SkinnedShadow : p.SkinnedDraw;
                        p.World.SetValue(world);
                    }
                    else
                    {
                        part.Effect.CurrentTechnique = shadow ? p.StaticShadow : p.StaticDraw;
                        p.World.SetValue(nonAnimatedBoneTransform[mesh.ParentBone.Index] * world);
                    }
                }
                mesh.Draw();
            }
        }

        public void PlayCue(string cueName)
        {
            Cue cue = null;
            PlayCue(cueName, ref cue);
        }

        /// <summary>
        /// Plays a 3D cue at the pawn and hands the new cue back.
        /// </summary>
        public void PlayCue(string cueName, ref Cue cue)
        {
            emitter.Position = Position;
            GalnoTroGame.AudioEngine.Play3DCue(emitter, cueName, ref cue);
        }
    }
}
