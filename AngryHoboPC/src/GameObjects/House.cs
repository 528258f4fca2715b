/*
 * Defines an instanced, shadow-casting house prop whose box spans (-125, 0, -125) to (125, 225,
 * 125), scaled to 40 percent and pitched by a quarter turn.
 */
using System;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AngryHoboPC.GameObjects
{
    public class House : BDEPawn
    {
        public House()
            : base("House", BoundingType.AxisAlignedBox, true)
        {
            Vector3 MinVert = new Vector3(-125, 0, -125);
            Vector3 MaxVert = new Vector3(125, 225, 125);
            SetAABoundingBox(new BoundingBox(MinVert, MaxVert));
            Scale = new Vector3(.4f, .4f, .4f);
            InitialPitch = (float)(Math.PI/2);
            CastsShadow = true;
            Name = "House";
            UseNormalMap = true;
            SpecularIntensity = 0;
            SpecularPower = 0;
            Instance = true;
            
        }
        public override void LoadContent()
        {
            // Loads through the base only while model is still null, so repeated calls on the same
            // object do not reload it; UnloadContent is left empty.
            if (model == null)
            {
                base.LoadContent();                
            }
        }
        public override void UnloadContent() { }
    }
}
