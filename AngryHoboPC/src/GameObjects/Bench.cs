/*
 * Defines the bench pawn: it uses the "bench" model with a hand-set axis-aligned collision box, is
 * scaled by 1.5, casts shadows, and is pitched to stand upright.
 */
using GardaVo;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AngryHoboPC.GameObjects
{
    class Bench : BDEPawn
    {
        public Bench()
            : base("bench", BDELevelObject.BoundingType.AxisAlignedBox)
        {
            // The box spans 16 by 3 by 6 units, centred on the origin in X and Z, with its base at
            // Y = 0.
            Vector3 Min = new Vector3(-8, 0, -3);
            Vector3 Max = new Vector3(8, 3, 3);
            this.SetAABoundingBox(new BoundingBox(Min, Max));
            Scale = new Vector3(1.5f, 1.5f, 1.5f);
            Name = "Bench";
            CastsShadow = true;
            InitialPitch = -MathHelper.PiOver2;
        }

    }
}
