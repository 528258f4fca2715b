/*
 * A direction-only light with a colour and a culling box; construction and updating pass straight
 * to BDELight.
 */
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDEDirectionalLight : BDELight
    {
        public Color LightColor;
        public BDEObjectOrientedBoundingBox CullingBox;

        public override Vector3 LightPosition
        {
            get
            {
                // A point 1000 units back along the direction: a LightDirection of (0,-1,0) gives
                // (0,1000,0). Values assigned to the setter are ignored.
                return LightDirection * -1000;
            }
            set
            {
            }
        }

        public BDEDirectionalLight()
            : base()
        {
        }

        public BDEDirectionalLight(int ShadowMapSize)
            : base(ShadowMapSize)
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
