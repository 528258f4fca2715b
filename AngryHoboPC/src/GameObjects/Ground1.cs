/*
 * Ground plane of a level: a scaled, instanced model whose collision volume is an axis-aligned box
 * 930 units wide and deep, spanning heights 10 to 40. LoadContent loads the model only once, and
 * UnloadContent releases nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AngryHoboPC.GameObjects
{
    public class Ground1 : GardaVo.BDEPawn
    {
        public Ground1()
            : base("groundPlane", GardaVo.BDELevelObject.BoundingType.AxisAlignedBox, true)
        {
            float scale = 0.1112f;


            this.Scale = new Vector3(scale, scale, scale);
            Name = "Ground";

            // The half size of 465 gives a box from -465 to 465 on X and Z.
            float halfSize = 930f/2;
            Vector3 min = new Vector3(-halfSize, 10f - 0, -halfSize);
            Vector3 max = new Vector3(halfSize, 10 + 30, halfSize);
            SetAABoundingBox(new BoundingBox(min, max));

            CastsShadow = false;
            UseNormalMap = true;
            SpecularIntensity = 0.7f;
            SpecularPower = 0.7f;

            Instance = true;
        }

        public override void LoadContent()
        {
            // Skips loading when a model is already set, so repeated LoadContent calls reuse it.
            if (model == null)
                base.LoadContent();
        }


        public override void UnloadContent()
        {
        }
    }
}
