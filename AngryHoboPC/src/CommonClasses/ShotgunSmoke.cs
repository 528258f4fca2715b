/*
 * Emits a short smoke burst beside a shotgun. Fire stamps the game time and raises a flag. While
 * the flag is up, each CreateMoreParticles call adds four particles at a point offset along the
 * gun's orientation, and it lowers the flag once 30 ms have passed. The smoke's look and lifetime
 * are set once in the constructor through the inherited Settings.
 */
using GardaVo;
using Microsoft.Xna.Framework;
using System;

namespace AngryHoboPC.CommonClasses
{
    class ShotgunSmoke : BDEParticle
    {

        bool fire;

        Shotgun shotgun;

        TimeSpan lastTime = TimeSpan.Zero;

        Vector3 offset;

        /// <summary>
        /// Burst length in milliseconds; it is compared against TotalMilliseconds values in
        /// CreateMoreParticles.
        /// </summary>
        float Duration = 30;


        public ShotgunSmoke(Shotgun shotgun)
        {
            this.shotgun = shotgun;
            offset = Vector3.Right * 10;


            this.Settings.TextureName = "smoke";
            this.Settings.MaxParticles = 500;

            this.Settings.Duration = TimeSpan.FromSeconds(.7);

            this.Settings.MinHorizontalVelocity = 0;
            this.Settings.MaxHorizontalVelocity = 7;

            this.Settings.MinVerticalVelocity = 0;
            this.Settings.MaxVerticalVelocity = 0;

            this.Settings.Gravity = new Vector3(0, 0, 0);

            this.Settings.EndVelocity = 5;

            this.Settings.MinRotateSpeed = -1;
            this.Settings.MaxRotateSpeed = 1;

            this.Settings.MinStartSize = 4;
            this.Settings.MaxStartSize = 7;

            this.Settings.MinEndSize = 1;
            this.Settings.MaxEndSize = 14;

            this.Settings.Position = new Vector3(0, 0, 0);


        }

        public void Fire(GameTime gameTime)
        {
            lastTime = gameTime.TotalGameTime;

            fire = true;
        }

        

        public override void  CreateMoreParticles(GameTime gameTime)
        {
            if (fire)
            {
            // The offset is rotated by the gun's orientation, so the smoke stays at the same spot
            // on the gun however it is turned.
            Vector3 Origin = this.shotgun.Position + Vector3.Transform(offset, this.shotgun.Orientation);


            Vector3 direction = shotgun.Orientation.Right * 30;
            
            for (int i = 0; i < 4; i++)
            {
                this.AddParticle(Origin, direction);
                
            }

            


            // apparently I don't have a way to get the game time passed, so I have to manually track it:
            if (gameTime.TotalGameTime.TotalMilliseconds > lastTime.TotalMilliseconds + Duration)
            {
                // The time check runs after emitting, so every Fire yields at least one batch. For
                // example, Fire at 1000 ms with calls at 1016 and 1032 emits eight particles, and
                // the flag drops at 1032 because 1032 > 1030.
                fire = false;
            }





            }
        }

        
    }
}
