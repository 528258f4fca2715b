using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;


namespace GardaVo
{
    /// <summary>
    /// Read-only after construction: every property has a private setter.
    /// </summary>
    public class BDESkinningData
    {
        /// <summary>
        /// The collections are kept as given, not copied. BindPose, InverseBindPose and
        /// SkeletonHierarchy are indexed by bone, so they must have equal length.
        /// </summary>
        public BDESkinningData(Dictionary<string,
             BDEAnimationClip> animationClips, List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        BDESkinningData() { } // invalid constructor so the Content Pipeline won't select it

        /// <summary>
        /// Animation clips stored in a dictionary with the key being the animation name
        /// </summary>
        [ContentSerializerAttribute]
        public Dictionary<string, BDEAnimationClip> AnimationClips { get; private set; }

        /// <summary>
        /// List of the bind poses of the bones, in their global positions (i.e. the model space 
        /// position of the bone when no transformations have been applied
        /// </summary>
        [ContentSerializerAttribute]
        public List<Matrix> BindPose { get; private set; }

        /// <summary>
        /// List of the inverse bind poses.  Used in vertex skinning.
        /// </summary>
        [ContentSerializerAttribute]
        public List<Matrix> InverseBindPose { get; private set; }

        /// <summary>
        /// List of the parent joints of each bone.  Defined by the index of the bone, this list
        /// tells which parent a specific bone is connected to.
        /// </summary>
        [ContentSerializerAttribute]
        public List<int> SkeletonHierarchy { get; private set; }
    }
}
