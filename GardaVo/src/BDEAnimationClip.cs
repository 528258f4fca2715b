#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
#endregion

namespace GardaVo
{
    /// <summary>
    /// One skinned-animation clip: its length and the keyframes of every bone, sorted by time.
    /// </summary>
    public class BDEAnimationClip
    {
        public BDEAnimationClip(TimeSpan duration, List<BDEKeyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        private BDEAnimationClip() // For Serialization.
        { }

        [ContentSerializer]
        public TimeSpan Duration { get; private set; }

        [ContentSerializer]
        public List<BDEKeyframe> Keyframes { get; private set; }
    }
}
