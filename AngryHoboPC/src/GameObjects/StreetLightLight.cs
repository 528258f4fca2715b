/*
 * Sets up a white spotlight that points straight down, with a fixed radius, cone angles and
 * intensity. LoadContent runs the base load only the first time, and because UnloadContent is
 * empty the content stays loaded, so a reused instance does not load it again.
 */
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AngryHoboPC.GameObjects
{
    public class StreetLightLight : BDESpotLight
    {
        private bool isLoaded;
        public StreetLightLight()
            : base(512)
        {
            LightDirection = Vector3.Down;
            LightRadius = 60;
            LightOuterConeAngle = 100;
            LightInnerConeAngle = 40;
            LightColor = Color.White;
            LightIntensity = 20;
        }
        public override void LoadContent()
        {
            if (!isLoaded)
            {
                base.LoadContent();
                isLoaded = true;
            }
        }
        public override void UnloadContent()
        {
        }
    }
}
