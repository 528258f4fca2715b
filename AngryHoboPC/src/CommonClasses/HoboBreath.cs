/*
 * Runs a timed breath attack for the player: it emits particles behind the player's facing, loops
 * a sound cue and damages enemies inside an oriented box that follows the player. Activate stores
 * the start time and restores the emitter settings. Update then moves the emitter and box each
 * frame, and runs a collision check on its tick. Once AbilityTime has passed, Update clears the
 * active flag and zeroes the particle settings. CreateMoreParticles adds particles only while the
 * ability is active.
 */
using System;
using Microsoft.Xna.Framework;
using GardaVo;
using AngryHoboPC.Enemies;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace AngryHoboPC.CommonClasses
{
    /// <summary>
    /// The Ability base supplies Settings, Activated, ActivatedTime, TickCounter, AbilityTime,
    /// AbilityTick and hitResults, which this class reads and writes.
    /// </summary>
    public class HoboBreath : Ability
    {
        /// <summary>
        /// Hit volume for the breath; its centre is moved in front of the player on every active
        /// Update.
        /// </summary>
        public BDEObjectOrientedBoundingBox box;
        /// <summary>
        /// Stays null until the first active Update plays the cue; later updates replay it once it
        /// stops.
        /// </summary>
        Cue HoboNoise;

        public HoboBreath(PlayerClasses.Player player)
            : base(player, Abilities.Breath)
        {
            box = new BDEObjectOrientedBoundingBox(player.Position,new Vector3(10,10,20),Quaternion.Identity);
            Settings.BlendState = BlendState.NonPremultiplied;
            Settings.TextureName = "Breath";
            Settings.MaxParticles = 100;

            // Set the time to live of the particles.
            Settings.Duration = TimeSpan.FromSeconds(1);

            // Set the velocity range of the particles.
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 5;

            Settings.MinVerticalVelocity = 0;
            Settings.MaxVerticalVelocity = 5;

            // Set the gravity of the particles.
            Settings.Gravity = new Vector3(0, 0, 0);

            Settings.EndVelocity = 0;

            Settings.EmitterVelocitySensitivity = 2f;
            // Active duration in milliseconds, compared against the time since ActivatedTime in
            // Update.
            AbilityTime = 5000;
            // Minimum milliseconds between collision passes, measured from TickCounter.
            AbilityTick = 10;

            box.HalfExtent = new Vector3(5, 10, 20);
            
        }

        /// <summary>
        /// Update zeroes the particle settings when the ability times out, so every activation has
        /// to set them again before emitting. The vertical range here (5 to 35) is higher than the
        /// constructor's (0 to 5).
        /// </summary>
        public override void Activate(GameTime gameTime)
        {
            Settings.Duration = TimeSpan.FromSeconds(1);

            // Set the velocity range of the particles.
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 5;
            Settings.MinVerticalVelocity = 5;
            Settings.MaxVerticalVelocity = 35;
            Settings.EndVelocity = 0;
            Settings.EmitterVelocitySensitivity = 2;

            Settings.EndVelocity = 5f;

            Activated = true;
            // Start of the active window, e.g. activated at 12000 ms means it ends on the first
            // Update after 17000 ms.
            ActivatedTime = gameTime.TotalGameTime;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            // Runs even while inactive, so the emitter is already at the player when the next
            // activation starts.
            Settings.Position = player.Position;

            if (!Activated)
                return;
            
            if (HoboNoise == null || !HoboNoise.IsPlaying)
                player.PlayCue("HoboBreath", ref HoboNoise);
            

            // Pushes the box 20 units along the player's local +Z, turned by the orientation, so
            // the hit area lies in front of or behind the player and not on it.
            box.Center = player.Position+Vector3.Transform(new Vector3(0,0,20),player.Orientation);

           
            if (gameTime.TotalGameTime.TotalMilliseconds - this.ActivatedTime.TotalMilliseconds > AbilityTime)
            {
                this.Activated = false;

                // A zero duration and zero velocities stop any new particles from travelling once
                // the ability ends.
                Settings.Duration = TimeSpan.Zero;
                Settings.MinHorizontalVelocity = 0;
                Settings.MaxHorizontalVelocity = 0;

                Settings.MinVerticalVelocity = 0;
                Settings.MaxVerticalVelocity = 0;

                // Set the gravity of the particles.
                Settings.Gravity = new Vector3(0, 0, 0);

                Settings.EndVelocity = 0;

                Settings.EmitterVelocitySensitivity = 0;
                return;
            }

            // Throttles damage: with AbilityTick at 10, hits are checked at most once per 10 ms of
            // game time.
            if (gameTime.TotalGameTime.TotalMilliseconds - this.TickCounter.TotalMilliseconds < AbilityTick)
                return;
            this.TickCounter = gameTime.TotalGameTime;

            // Collision and damage run only when StaggerCount is even.
            if (StaggerCount % 2 == 0)
            {
                // A false result means nothing overlapped the box, so nothing is damaged on this
                // tick.
                if (!player.Level.CheckForCollisions(BDELevelObject.BoundingType.ObjectAlignedBox, box, ref hitResults))
                    return;

                foreach (BDECollisionResult result in hitResults)
                {
                    // Only AIPlayer objects take damage; any other object in the results is
                    // skipped.
                    if (result.CollisionObject is AIPlayer)
                    {
                        (result.CollisionObject as AIPlayer).Damage(this, gameTime);
                    }
                }
            }
        }

        public override void CreateMoreParticles(GameTime gameTime)
        {
            

            if (Activated)
            {
                // Matrix.Forward negated gives the orientation's backward (local +Z) axis, so each
                // particle leaves at speed 25 along the same axis the hit box is offset on.
                Velocity = player.Orientation.Forward * -25;
                AddParticle(Settings.Position, Velocity);
            }
        }
    }
}
