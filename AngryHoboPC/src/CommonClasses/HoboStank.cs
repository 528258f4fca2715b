/*
 * The stank ability. Its smoke emitter settings follow the player on every update. Activate only
 * sets the flag and the start time, and Update does the work. While active, Update keeps the sound
 * cue playing and moves a radius-20 sphere onto the player. Every AbilityTick milliseconds it
 * damages each AIPlayer the sphere touches, and it turns off once AbilityTime milliseconds have
 * passed since activation.
 */
using System;
using AngryHoboPC.PlayerClasses;
using GardaVo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using AngryHoboPC.Enemies;

namespace AngryHoboPC.CommonClasses
{
    public class HoboStank : Ability
    {
        /// <summary>
        /// The damage area, radius 20. Its center is moved onto the player only while the ability
        /// is active.
        /// </summary>
        public BoundingSphere sphere;
        /// <summary>
        /// The cue is kept so a new sound starts only when none has started yet or the last one has
        /// finished.
        /// </summary>
        Cue HoboNoise;
        public HoboStank(Player player)
            : base(player, Abilities.Stank)
        {
            sphere = new BoundingSphere(Vector3.Zero, 20);

            Settings.BlendState = BlendState.NonPremultiplied;
            Settings.Duration = TimeSpan.FromSeconds(1);
            Settings.DurationRandomness = 0;
            Settings.EmitterVelocitySensitivity = 10;
            Settings.EndVelocity = 0;
            Settings.Gravity = Vector3.Down;
            Settings.MaxHorizontalVelocity = 30;
            Settings.MaxParticles = 100;
            Settings.TextureName = "smoke";
        }

        /// <summary>
        /// TickCounter is not reset here, so the first damage tick can land on the first active
        /// update if the last tick was more than AbilityTick ago.
        /// </summary>
        public override void Activate(GameTime gameTime)
        {
            Activated = true;
            ActivatedTime = gameTime.TotalGameTime;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The emitter position follows the player on every update, whether the ability is
            // active or not.
            Settings.Position = player.Position;

            if (Activated)
            {
                if (HoboNoise == null || HoboNoise.IsPlaying == false)
                {
                    player.PlayCue("HoboStank", ref HoboNoise);
                }


                sphere.Center = player.Position;

                // On the update that passes AbilityTime the ability turns off, and no damage check
                // runs on that update.
                if ((gameTime.TotalGameTime.TotalMilliseconds - ActivatedTime.TotalMilliseconds) > AbilityTime)
                {
                    Activated = false;
                }
                else
                {
                    // Tick every few secs
                    if ((gameTime.TotalGameTime.TotalMilliseconds - TickCounter.TotalMilliseconds) < AbilityTick)
                    {
                        // Returning early skips the collision check until AbilityTick milliseconds
                        // have passed since the last tick.
                        return;
                    }

                    // The tick time is taken before the collision check, so the next check waits a
                    // full AbilityTick however the check turns out.
                    TickCounter = gameTime.TotalGameTime;

                    // hitResults is filled through ref. Only AIPlayer hits take damage, and any
                    // other colliding object is ignored.
                    if (player.Level.CheckForCollisions(BDELevelObject.BoundingType.Sphere, sphere, ref hitResults))
                    {
                        foreach (BDECollisionResult result in hitResults)
                        {
                            if (result.CollisionObject is AIPlayer)
                            {
                                (result.CollisionObject as AIPlayer).Damage(this, gameTime);
                            }
                        }

                    }

                }
            }
        }




    }
}
