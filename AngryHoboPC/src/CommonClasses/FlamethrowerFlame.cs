/*
 * Emits the flame particles for a flamethrower. The constructor sets the default particle look.
 * Fire switches to a short burst whose particles live longer and drift more slowly, and records
 * when the burst began. After that, each CreateMoreParticles call emits five particles until
 * Duration milliseconds have passed since Fire. Every particle starts at a point offset from the
 * flamethrower's position by its orientation, moving along its local Right axis.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GardaVo;

namespace AngryHoboPC.CommonClasses
{
    public class FlamethrowerFlame : BDEParticle
    {
        bool fire = false;
        Flamethrower flamethrower;
        /// <summary>
        /// The spawn point is 10 units along local Right. CreateMoreParticles rotates it by the
        /// flamethrower's orientation, so it stays in front of the weapon as the weapon turns.
        /// </summary>
        Vector3 offset = Vector3.Right * 10;
        TimeSpan lastTime = TimeSpan.Zero;
        /// <summary>
        /// Duration is in milliseconds and is compared with total game time. Fire overwrites it
        /// with 100 before fire can become true, so each burst lasts 100 ms rather than 750.
        /// </summary>
        float Duration = 750.0f;
        
        public FlamethrowerFlame(Flamethrower flamethrower)
        {
            this.flamethrower = flamethrower;
            Settings.TextureName = "flame";
            Settings.MaxParticles = 500;
            Settings.Duration = TimeSpan.FromSeconds(1);
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 15;
            Settings.MinVerticalVelocity = 0;
            Settings.MaxVerticalVelocity = 0;
            Settings.Gravity = new Vector3(0, 0, 0);
            Settings.EndVelocity = 10.75f;
            Settings.MinRotateSpeed = -1;
            Settings.MaxRotateSpeed = 1;
            Settings.MinStartSize = 4;
            Settings.MaxStartSize = 7;
            Settings.MinEndSize = 1;
            Settings.MaxEndSize = 14;
            Settings.Position = new Vector3(0, 0, 0);
        }

        public void Fire(GameTime gameTime)
        {
            // None of these settings are put back when the burst ends, so later bursts keep the
            // Fire values, not the constructor's.
            Duration = 100.0f;
            Settings.EndVelocity = 2.75f;
            Settings.MaxHorizontalVelocity = 10;
            Settings.Duration = TimeSpan.FromSeconds(3);
            lastTime = gameTime.TotalGameTime;
            fire = true;
        }
        public override void CreateMoreParticles(GameTime gameTime)
        {
            if (fire)
            {
                float speedScale = 10f;
                    
                // All five calls use the same start point and the velocity Right * 10, so each
                // call emits five particles.
                AddParticle(flamethrower.Position + Vector3.Transform(offset, flamethrower.Orientation), flamethrower.Orientation.Right * speedScale);

                AddParticle(flamethrower.Position + Vector3.Transform(offset, flamethrower.Orientation), flamethrower.Orientation.Right * speedScale);

                AddParticle(flamethrower.Position + Vector3.Transform(offset, flamethrower.Orientation), flamethrower.Orientation.Right * speedScale);

                AddParticle(flamethrower.Position + Vector3.Transform(offset, flamethrower.Orientation), flamethrower.Orientation.Right * speedScale);

                AddParticle(flamethrower.Position + Vector3.Transform(offset, flamethrower.Orientation), flamethrower.Orientation.Right * speedScale);

                // The time check runs after emitting, and the comparison is strict. With Fire at
                // 5000 ms, particles are emitted on every call up to and including 5100 ms; the
                // first call after that emits and then clears fire.
                if (gameTime.TotalGameTime.TotalMilliseconds > lastTime.TotalMilliseconds + Duration)
                {
                    fire = false;
                }
            }

        }
    }
}
