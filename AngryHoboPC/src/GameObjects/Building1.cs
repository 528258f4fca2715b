/*
 * Instanced, normal-mapped building with no specular, a shadow and a fixed collision box; it loads
 * its model at most once and never releases it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GardaVo;

namespace AngryHoboPC.GameObjects
{
    public class Building1 : BDEPawn
    {

        public Building1()
            : base("Building1", BoundingType.AxisAlignedBox, true)
        {
            // Box 1000 units across and deep and 900 high, resting on y = 0.
            Vector3 min = new Vector3(-500f, 0f, -500f);
            Vector3 max = new Vector3(500f, 900f, 500f);
            BoundingBox bb = new BoundingBox(min, max);
            SetAABoundingBox(bb);
            Scale = new Vector3(0.1f, 0.1f, 0.1f);
            CastsShadow = true;
            Name = "Building";
            UseNormalMap = true;
            SpecularIntensity = 0f;
            SpecularPower = 0f;
            Instance = true;
        }

        public override void LoadContent()
        {
            // Skips loading when a model is already present, so a reused building does not load
            // twice.
            if (model == null)
            {
                base.LoadContent();
            }
        }

        /// <summary>
        /// Left empty, so the model stays loaded.
        /// </summary>
        public override void UnloadContent()
        {
        }
    }
}
