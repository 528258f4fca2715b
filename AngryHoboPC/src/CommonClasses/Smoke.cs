/*
 * Configures a smoke particle effect entirely through the base class's Settings in the
 * constructor. It allows up to 600 particles with a ten-second duration, and gravity (-20, -5, 0)
 * pulls toward negative X and slightly down. Start sizes are 4 to 7 and end sizes 35 to 140, with
 * the emitter at the origin.
 */
using System;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AngryHoboPC.CommonClasses
{
    class Smoke : BDEParticle
    {
        public Smoke()
            : base()
        {
            Settings.TextureName = "smoke";
            Settings.MaxParticles = 600;
            Settings.Duration = TimeSpan.FromSeconds(10);
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 15;
            Settings.MinVerticalVelocity = 10;
            Settings.MaxVerticalVelocity = 20;
            Settings.Gravity = new Vector3(-20, -5, 0);
            Settings.EndVelocity = .75f;
            Settings.MinRotateSpeed = -1;
            Settings.MaxRotateSpeed = 1;

            Settings.MinStartSize = 4 ;
            Settings.MaxStartSize = 7 ;

            Settings.MinEndSize = 35;
            Settings.MaxEndSize = 140;

            Settings.Position = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Only forwards to the base, so spawning behaves exactly as in BDEParticle.
        /// </summary>
        public override void CreateMoreParticles(GameTime gameTime)
        {
            base.CreateMoreParticles(gameTime);
        }
    }
}
