/*
 * Simple level props. Box is a pawn with the "Box" model and an axis-aligned box. StreetLight1 is
 * a lamp post that carries a spotlight from the level tile and keeps it above the pole.
 */
using GardaVo;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.GameObjects
{
    class Box : BDEPawn
    {
        public Box()
            : base("Box", BoundingType.AxisAlignedBox)
        {
        }
    }

    class StreetLight1 : BDEPawn
    {
        public BDESpotLight Light;

        /// <summary>
        /// Hides the base Position with new, so the light follows only when Position is set through
        /// a StreetLight1 reference; setting it through a BDEPawn reference moves the pole alone.
        /// </summary>
        public new Vector3 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                Light.LightPosition = value + new Vector3(10f, 30f, 0f);
            }
        }

        public StreetLight1(BDELevel Level)
            : base("lightpole", BoundingType.AxisAlignedBox)
        {
            // Fetched before anything sets Position, since the setter writes to Light.
            Light = Levels.LevelTile.GetLight();

            Scale = new Vector3(0.02f, 0.02f, 0.02f);
            InitialPositionalOffset = new Vector3(-13, -16, 0);

            Vector3 collisionCenter = new Vector3(-670, 300f, 0f);
            Vector3 dimensions = new Vector3(200f, 2000f, 200f);

            // A center of (-670, 300, 0) and size of (200, 2000, 200) give a min of (-770, -700,
            // -100) and a max of (-570, 1300, 100).
            Vector3 min = collisionCenter - dimensions / 2;
            Vector3 max = collisionCenter + dimensions / 2;

            BoundingBox bb = new BoundingBox(min, max);

            SetAABoundingBox(bb);

            CastsShadow = true;

            Name = "StreetLight";
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }


}
