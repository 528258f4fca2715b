/*
 * Emits a short burst of blood particles from a pawn. Fire records the game time and arms the
 * emitter. Each later CreateMoreParticles call then adds four particles at the pawn, pushed along
 * its facing, until more than Duration milliseconds have passed since Fire. The pawn is held from
 * construction, so the spray follows it while armed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;

namespace AngryHoboPC.CommonClasses
{
    class Blood : BDEParticle
    {

        float Duration = 30; // In MS
        bool fire;

        /// <summary>
        /// Local offset from the pawn, rotated by its orientation; at zero the spray starts exactly
        /// at the pawn's position.
        /// </summary>
        Vector3 offset = Vector3.Zero;

        TimeSpan lastTime = TimeSpan.Zero;

        BDEPawn character;

        /// <summary>
        /// Fixes the particle look: each particle lives 0.2 s, and start sizes of 4 to 7 change to
        /// end sizes of 1 to 14.
        /// </summary>
        public Blood(BDEPawn character)
        {
            this.character = character;

            Settings.TextureName = "Blood";
            Settings.MaxParticles = 500;
            Settings.Duration = TimeSpan.FromSeconds(0.2);
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 7;
            Settings.MinVerticalVelocity = 0;
            Settings.MaxVerticalVelocity = 0;
            Settings.Gravity = new Vector3(0, 0, 0);
            Settings.EndVelocity = 7;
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
            lastTime = gameTime.TotalGameTime;
            fire = true;
        }


        public override void CreateMoreParticles(GameTime gameTime)
        {
            if (fire)
            {
                Vector3 pos = character.Position + Vector3.Transform(offset, character.Orientation);
                Vector3 bloodDirection = character.Orientation.Forward;

                bloodDirection *= 10;

                for (int i = 0; i < 4; ++i)
                    AddParticle(pos, bloodDirection);

                // Example: Fire at 1000 ms; a call at 1016 ms keeps emitting, and a call at 1033
                // ms emits its four particles and then disarms, since 1033 > 1030.
                if (gameTime.TotalGameTime.TotalMilliseconds > lastTime.TotalMilliseconds + Duration)
                {
                    fire = false;
                }
            }
        }
    }
}
