/*
 * Sets up a white directional light along the normalized (-1, -2, 1), passing 2048 to the base and
 * reducing shade by 0.4. The isLoaded flag makes the base load run once, and UnloadContent does
 * nothing.
 */
using System;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AngryHoboPC.GameObjects
{
    public class Sun : BDEDirectionalLight
    {
        private bool isLoaded = false;
        public Sun()
            : base(2048)
        {
           LightColor = Color.White;
           LightDirection = Vector3.Normalize(new Vector3(-1, -2f, 1));
           ShadeReductionPercentage = .4f;
        }

        public override void LoadContent()
        {
            if (!isLoaded)
            {
                base.LoadContent();
            }
            isLoaded = true;
        }

        public override void UnloadContent() { }


    }
}
