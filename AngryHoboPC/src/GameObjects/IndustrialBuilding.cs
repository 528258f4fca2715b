/*
 * Sets up a shadow-casting, normal-mapped building pawn in its constructor: a fixed axis-aligned
 * bounding box, uniform scale 0.1, a pitch of pi, an offset of (0, 23, -10) and zero specular.
 * LoadContent calls the base loader only while no model is held yet. UnloadContent is empty, so
 * nothing is released here.
 */
using System;
using GardaVo;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.GameObjects
{
    public class IndustrialBuilding : BDEPawn 
    {
        public IndustrialBuilding() : base("industrialbuilding", BoundingType.AxisAlignedBox, true)
        {
            Vector3 boundingMin = new Vector3(-250, 0, -150);
            Vector3 boundingMax = new Vector3(250, 450, 350);
            SetAABoundingBox(new BoundingBox(boundingMin, boundingMax));
            Scale = new Vector3(.1f);
            this.InitialPitch = (float) Math.PI;
            this.InitialPositionalOffset = new Vector3(0f, 23f, -10f);
            this.CastsShadow = true;
            this.Name = "IndustrialBuilding";
            this.UseNormalMap = true;
            SpecularIntensity = 0f;
            SpecularPower = 0f;
            Instance = true;

        }

        public override void LoadContent()
        {
            if (model == null)
            {
                base.LoadContent();
            }
        }

        public override void UnloadContent()
        {
            
        }

    }
}
