namespace GardaVo
{
    /// <summary>
    /// The clips of an actor's three animation slots (main, added, blended) and their speeds.
    /// An empty name means no clip.
    /// </summary>
    public class BDEAnimationBlendingInfo
    {
        public string MainAnimation = "";
        public string AddedAnimation = "";
        public string BlendedAnimation = "";
        public float MainAnimationSpeedModifier = 1;
        public float AddedAnimationSpeedModifier = 1;
        public float BlendedAnimationSpeedModifier = 1;

        public BDEAnimationBlendingInfo()
        {
        }

        public BDEAnimationBlendingInfo(BDEAnimationBlendingInfo other)
        {
            MainAnimation = other.MainAnimation;
            AddedAnimation = other.AddedAnimation;
            BlendedAnimation = other.BlendedAnimation;
            MainAnimationSpeedModifier = other.MainAnimationSpeedModifier;
            AddedAnimationSpeedModifier = other.AddedAnimationSpeedModifier;
            BlendedAnimationSpeedModifier = other.BlendedAnimationSpeedModifier;
        }
    }
}
