#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

#endregion

namespace GardaVo
{
    /// <summary>
    /// Represents a single keyframe of animation. A keyframe stores the complete
    /// matrix for a single bone, along with the time offset from the start of
    /// the original animation where it occurred.
    /// </summary>
    public class BDEKeyframe
    {
        /// <summary>
        /// Constructs a new keyframe object.
        /// </summary>
        /// <param name="bone">Bone index</param>
        /// <param name="time">Keyframe Time</param>
        /// <param name="transform">Keyframe Transform</param>
        public BDEKeyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        private BDEKeyframe() // For Serialization.
        { }

        /// <summary>
        /// Gets the index of the target bone that is animated by this keyframe.
        /// </summary>
        [ContentSerializer]//Attribute is required per microsoft docs
        public int Bone { get; private set; }

        /// <summary>
        /// Gets the time offset from the start of the animation to this keyframe.
        /// </summary>
        [ContentSerializer]//Attribute is required per microsoft docs
        public TimeSpan Time { get; private set; }

        /// <summary>
        /// Gets the bone transform for this keyframe.
        /// </summary>
        [ContentSerializer]//Attribute is required per microsoft docs
        public Matrix Transform { get; private set; }
    }


    /// <summary>
    /// Encapsulates the logic necessary for playing back a given animation clip.
    /// </summary>
    public class BDEAnimationPlayer
    {
        /// <summary>
        /// currentKeyframe is the index of the next keyframe to apply. It only moves forward and is
        /// rewound when time goes backwards.
        /// </summary>
        private BDEAnimationClip currentClipValue;
        private TimeSpan currentTimeValue;
        private int currentKeyframe;

        /// <summary>
        /// boneTransforms are relative to each parent, worldTransforms are absolute, and
        /// skinTransforms are inverse bind pose times world.
        /// </summary>
        private Matrix[] boneTransforms;
        private Matrix[] worldTransforms;
        private Matrix[] skinTransforms;

        /// <summary>
        /// An empty name means no clip is playing.
        /// </summary>
        private string currentClipName = string.Empty;

        public string CurrentClipName
        {
            get
            {
                return this.currentClipName;
            }
            set
            {
                this.currentClipName = value;
            }
        }

        BDESkinningData skinningDataValue;

        /// <summary>
        /// Constructs a new animation player.
        /// </summary>
        public BDEAnimationPlayer(BDESkinningData skinningData)
        {
            if (skinningData == null)
                throw new ArgumentNullException("skinningData");

            this.skinningDataValue = skinningData;
            // All three arrays have one entry per bind-pose bone.
            this.boneTransforms = new Matrix[skinningData.BindPose.Count];
            this.worldTransforms = new Matrix[skinningData.BindPose.Count];
            this.skinTransforms = new Matrix[skinningData.BindPose.Count];
        }


        /// <summary>
        /// Starts decoding the specified animation clip.
        /// </summary>
        public void StartClip(BDEAnimationClip clip, string clipName)
        {
            if (clip == null)
                throw new ArgumentNullException("clip");
            // Restarting the same clip also goes back to time zero and the bind pose.
            this.CurrentClipName = clipName;
            currentClipValue = clip;
            currentTimeValue = TimeSpan.Zero;
            currentKeyframe = 0;

            // Initialize bone transforms to the bind pose.
            skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
        }
        public void StopClip()
        {
            // New arrays are allocated, so callers still holding the old arrays keep the old pose.
            // World and skin arrays stay zeroed until the next Update.
            this.boneTransforms = new Matrix[skinningDataValue.BindPose.Count];
            this.worldTransforms = new Matrix[skinningDataValue.BindPose.Count];
            this.skinTransforms = new Matrix[skinningDataValue.BindPose.Count];
            this.CurrentClipName = string.Empty;
            currentClipValue = null;
            currentTimeValue = TimeSpan.Zero;
            currentKeyframe = 0;
            skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
        }

        /// <summary>
        /// Advances the current animation position.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, float AnimationSpeedModifier, Matrix rootTransform)
        {
            // The speed modifier scales elapsed ticks. For example, 16 ms at 0.5 advances 8 ms. A
            // negative value that pushes time below zero throws.
            TimeSpan newTime = new TimeSpan((long)(time.Ticks * AnimationSpeedModifier));

            UpdateBoneTransforms(newTime, relativeToCurrentTime);
            UpdateWorldTransforms(rootTransform);
            UpdateSkinTransforms();
        }

        /// <summary>
        /// Helper used by the Update method to refresh the BoneTransforms data.
        /// </summary>
        public void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (currentClipValue == null)
                return;

            // Update the animation position.
            if (relativeToCurrentTime)
            {
                // Duration must be above zero, or the wrap loop never ends. For example, with a 2
                // s clip, 1.5 s plus 0.8 s wraps to 0.3 s.
                time += currentTimeValue;

                // If we reached the end, loop back to the start.
                while (time >= currentClipValue.Duration)
                    time -= currentClipValue.Duration;
            }

            // With relativeToCurrentTime false, callers must pass a time in [0, Duration).
            if ((time < TimeSpan.Zero) || (time >= currentClipValue.Duration))
                throw new ArgumentOutOfRangeException("time");

            // If the position moved backwards, reset the keyframe index.
            if (time < currentTimeValue)
            {
                // Moving backwards replays keyframes from the start over the bind pose.
                currentKeyframe = 0;
                skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            }

            currentTimeValue = time;

            // Read keyframe matrices.
            IList<BDEKeyframe> keyframes = currentClipValue.Keyframes;

            // Keyframes must be sorted by Time, because the scan stops at the first later one.
            while (currentKeyframe < keyframes.Count)
            {
                BDEKeyframe keyframe = keyframes[currentKeyframe];

                // Stop when we've read up to the current time position.
                if (keyframe.Time > currentTimeValue)
                    break;

                // Use this keyframe.
                boneTransforms[keyframe.Bone] = keyframe.Transform;

                currentKeyframe++;
            }
        }

        /// <summary>
        /// Helper used by the Update method to refresh the WorldTransforms data.
        /// </summary>
        public void UpdateWorldTransforms(Matrix rootTransform)
        {
            // Root bone.
            worldTransforms[0] = boneTransforms[0] * rootTransform;

            // Child bones.
            for (int bone = 1; bone < worldTransforms.Length; bone++)
            {
                // A parent's index must be lower than its child's, so the parent's world matrix is
                // already computed.
                int parentBone = skinningDataValue.SkeletonHierarchy[bone];

                Matrix.Multiply(ref boneTransforms[bone], ref worldTransforms[parentBone],
                                out worldTransforms[bone]);
            }
        }

        /// <summary>
        /// Helper used by the Update method to refresh the SkinTransforms data.
        /// </summary>
        public void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < skinTransforms.Length; bone++)
            {
                Matrix inverseBindPose = skinningDataValue.InverseBindPose[bone];

                Matrix.Multiply(ref inverseBindPose, ref worldTransforms[bone],
                                out skinTransforms[bone]);
            }
        }
        /// <summary>
        /// Gets the current bone transform matrices, relative to their parent bones.
        /// </summary>
        public Matrix[] GetBoneTransforms() { return boneTransforms; }
        /// <summary>
        /// Gets the current bone transform matrices, in absolute format.
        /// </summary>
        public Matrix[] GetWorldTransforms() { return worldTransforms; }
        /// <summary>
        /// Gets the current bone transform matrices,
        /// relative to the skinning bind pose.
        /// </summary>
        public Matrix[] GetSkinTransforms()
        {
            // If we're not currently playing back an animation clip, the skinTransforms
            // array will be uninitialized. Returning null prevents rendering the
            // object in an unanimated state.
            if (currentClipValue == null)
            {
                return null;
            }
            else
            {
                return skinTransforms;
            }
        }

        /// <summary>
        /// Gets the clip currently being decoded.
        /// </summary>
        public BDEAnimationClip CurrentClip { get { return currentClipValue; } }

        /// <summary>
        /// Gets the current play position.
        /// </summary>
        public TimeSpan CurrentTime { get { return currentTimeValue; } }

        #region Transform Helpers

        /// <summary>
        /// Packs a transform into a matrix. Column 1 holds translation, column 2 holds the rotation
        /// quaternion (x, y, z, w), and M41 holds only scale.X. Other entries are zero. If
        /// Decompose fails, Identity is returned.
        /// </summary>
        public static Matrix DecomposeTransform(Matrix transform)
        {
            Vector3 translation = new Vector3();
            Vector3 scale = new Vector3();
            Quaternion rotation = new Quaternion();
            if (transform.Decompose(out scale, out rotation, out translation))
            {
                Matrix decomposeTransform = new Matrix();
                decomposeTransform.M11 = translation.X;
                decomposeTransform.M12 = rotation.X;
                decomposeTransform.M13 = 0;
                decomposeTransform.M14 = 0;
                decomposeTransform.M21 = translation.Y;
                decomposeTransform.M22 = rotation.Y;
                decomposeTransform.M23 = 0;
                decomposeTransform.M24 = 0;
                decomposeTransform.M31 = translation.Z;
                decomposeTransform.M32 = rotation.Z;
                decomposeTransform.M33 = 0;
                decomposeTransform.M34 = 0;
                decomposeTransform.M41 = scale.X;
                decomposeTransform.M42 = rotation.W;
                decomposeTransform.M43 = 0;
                decomposeTransform.M44 = 0;
                return decomposeTransform;
            }
            return Matrix.Identity;
        }


        /// <summary>
        /// Reads the layout DecomposeTransform writes and rebuilds scale * rotation * translation
        /// with uniform scale from M41.
        /// </summary>
        public static Matrix ComposeTransform(Matrix transform)
        {
            Matrix translation = new Matrix();
            translation.M11 = 1;
            translation.M12 = 0;
            translation.M13 = 0;
            translation.M14 = 0;
            translation.M21 = 0;
            translation.M22 = 1;
            translation.M23 = 0;
            translation.M24 = 0;
            translation.M31 = 0;
            translation.M32 = 0;
            translation.M33 = 1;
            translation.M34 = 0;
            translation.M41 = transform.M11;
            translation.M42 = transform.M21;
            translation.M43 = transform.M31;
            translation.M44 = 1;

            Matrix scale = new Matrix();
            scale.M11 = transform.M41;
            scale.M12 = 0;
            scale.M13 = 0;
            scale.M14 = 0;
            scale.M21 = 0;
            scale.M22 = transform.M41;
            scale.M23 = 0;
            scale.M24 = 0;
            scale.M31 = 0;
            scale.M32 = 0;
            scale.M33 = transform.M41;
            scale.M34 = 0;
            scale.M41 = 0;
            scale.M42 = 0;
            scale.M43 = 0;
            scale.M44 = 1;

            Matrix rot = ConvertQuaternionToMatrix(transform.M12, transform.M22, transform.M32, transform.M42);

            return scale * rot * translation;
        }
        /// <summary>
        /// Dividing by the squared length lets a non-unit quaternion still give a rotation. For
        /// example, (0,0,0,2) gives a metric of 0.25 and M11 = 4 * 0.25 = 1. A zero quaternion
        /// divides by zero.
        /// </summary>
        public static Matrix ConvertQuaternionToMatrix(float x, float y, float z, float w)
        {
            Matrix res = Matrix.Identity;
            float xx = x * x;
            float xy = x * y;
            float xz = x * z;
            float yy = y * y;
            float zz = z * z;
            float metric = (1f / (xx + yy + zz + (w * w)));
            res.M11 = (xx - yy - zz + (w * w)) * metric;
            res.M22 = (-xx + yy - zz + (w * w)) * metric;
            res.M33 = (-xx - yy + zz + (w * w)) * metric;
            // xy and xz are reused as scratch for different products in each pair below.
            xy = x * y;
            xz = z * w;
            res.M12 = (2f * (xy + xz)) * metric;
            res.M21 = (2f * (xy - xz)) * metric;
            xy = x * z;
            xz = y * w;
            res.M13 = (2f * (xy - xz)) * metric;
            res.M31 = (2f * (xy + xz)) * metric;
            xy = y * z;
            xz = x * w;
            res.M23 = (2f * (xy + xz)) * metric;
            res.M32 = (2f * (xy - xz)) * metric;
            return res;
        }
        #endregion
    }
}
