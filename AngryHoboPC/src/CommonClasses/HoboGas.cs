/*
 * Gas cloud ability that damages enemies in front of the player. The constructor sets particle
 * settings, a box volume and a 5000 ms duration with a 10 ms tick. Activate retunes emission and
 * records the start time. While active, Update loops a sound, keeps the box ahead of the player
 * and ends the effect once the duration passes. On a tick that falls on an even StaggerCount it
 * damages every AIPlayer the box hits, and particles fly along the player's facing.
 */
#region Using Statements
using System;
using GardaVo;
using Microsoft.Xna.Framework;
using AngryHoboPC.PlayerClasses;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using AngryHoboPC.Enemies;

#endregion

namespace AngryHoboPC.CommonClasses
{
    public class HoboGas : Ability
    {
        #region Variables

        public BDEObjectOrientedBoundingBox box;
        Cue HoboNoise;

        #endregion

        public HoboGas(Player player) : base(player, Abilities.Gas)
        {
            box = new BDEObjectOrientedBoundingBox(player.Position, new Vector3(10, 10, 20), Quaternion.Identity);

            Settings.BlendState = BlendState.NonPremultiplied;
            Settings.TextureName = "Gas";
            Settings.MaxParticles = 100;

            Settings.Duration = TimeSpan.FromSeconds(1);

            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 5;

            Settings.MinVerticalVelocity = 0;
            Settings.MaxVerticalVelocity = 5;

            Settings.Gravity = new Vector3(0, 0, 0);

            Settings.EndVelocity = 0;

            Settings.EmitterVelocitySensitivity = 2;

            AbilityTime = 5000;
            AbilityTick = 10;
            box.HalfExtent = new Vector3(5, 10, 20);
            
        }

        public override void Activate(GameTime gameTime)
        {
            Settings.Duration = TimeSpan.FromSeconds(1);
            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 5;
            // Activation widens the upward speed to 5–35 from the constructor's 0–5. Of the two
            // EndVelocity assignments, the later value, 5, is the one kept.
            Settings.MinVerticalVelocity = 5;
            Settings.MaxVerticalVelocity = 35;
            Settings.EndVelocity = 0;
            Settings.EmitterVelocitySensitivity = 2;
            Settings.EndVelocity = 5f;
            Activated = true;         
            ActivatedTime = gameTime.TotalGameTime;   
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The emitter follows the player on every update, active or not, 5 units below its
            // position.
            Settings.Position = player.Position - new Vector3(0, 5, 0);

            if (Activated)
            {
                // Restarting the cue only after it stops keeps one instance looping for the whole
                // effect.
                if (HoboNoise == null || !HoboNoise.IsPlaying)
                {
                    player.PlayCue("HoboGas", ref HoboNoise);
                }


                // Places the box 20 units along the player's rotated −Z axis, which is XNA's
                // forward direction.
                box.Center = player.Position + Vector3.Transform( new Vector3(0, 0, -20), player.Orientation);

                // Example: activated at 10000 ms, the check fails at 15000 ms and passes at 15001
                // ms. The effect then turns off and this update deals no damage.
                if ((gameTime.TotalGameTime.TotalMilliseconds - ActivatedTime.TotalMilliseconds) > AbilityTime)
                {
                    Activated = false;
                    return;
                }

                if (gameTime.TotalGameTime.TotalMilliseconds - TickCounter.TotalMilliseconds >= AbilityTick)
                {
                    this.TickCounter = gameTime.TotalGameTime;
                    // StaggerCount was already advanced by base.Update above, so only every other
                    // update that passes the tick runs the collision query.
                    if (StaggerCount % 2 == 0)
                    {
                        if (player.Level.CheckForCollisions(BoundingType.ObjectAlignedBox, box, ref hitResults))
                        {
                            foreach (BDECollisionResult hitResult in hitResults)
                            {
                                if (hitResult.CollisionObject is AIPlayer)
                                {
                                    ((AIPlayer)hitResult.CollisionObject).Damage(this, gameTime);
                                }
                            }
                        }
                    }

                }

            }
        }

        public override void CreateMoreParticles(GameTime gameTime)
        {
            if (Activated)
            {
                Velocity = player.Orientation.Forward * 25;
                this.AddParticle(Settings.Position, Velocity);
            }
        }
    }

}
