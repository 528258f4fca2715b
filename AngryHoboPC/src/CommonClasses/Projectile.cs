/*
 * Pooled bullet that flies 600 units per second along the negative Forward axis of the orientation
 * it was launched with. It retires itself after five seconds alive, or when it hits most things.
 * Retiring resets aliveTime, so the next shot from the pool starts a fresh count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GardaVo;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Enemies;

namespace AngryHoboPC.CommonClasses
{
    class Projectile : BDEActor
    {
        public TimeSpan aliveTime = TimeSpan.Zero;

        public BDEPlayer PlayerBelongsTo;

        public Matrix ProjectileInitialOrientation;

        public Projectile() : base("bullet", BoundingType.ObjectAlignedBox)
        {
            Scale = new Vector3(0.003f, 0.003f, 0.003f);

            Corporeal = false;

            InitialPitch = 90f * MathHelper.Pi/180f;

            updateResults = new List<BDECollisionResult>(300);
        }

        List<BDECollisionResult> updateResults;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            Vector3 velocity = Vector3.Zero;
            // Elapsed seconds for this frame; a 16 ms frame gives 0.016, which is a 9.6-unit step.
            float t = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;
            aliveTime = aliveTime.Add(gameTime.ElapsedGameTime);
            // Even after expiry, this frame's move and collision test still run.
            if (aliveTime.TotalSeconds > 5)
            {
                IsAlive = false;
                aliveTime = TimeSpan.Zero;
            }


            // Uses the launch orientation, not the current one, so turning after firing does not
            // bend the path.
            Position += Vector3.Transform(Vector3.Forward * -600 * t, ProjectileInitialOrientation);

            Vector3 pos = Position;

            updateResults.Clear();
            if (Level.CheckForCollisions(this, ref pos, ref updateResults))
            {
                bool shouldDie = true;

                // A Player result keeps the bullet alive only if it comes before any AIPlayer
                // result. Reaching an AIPlayer stops the scan, and any other hit leaves shouldDie
                // true.
                foreach (BDECollisionResult res in updateResults)
                {
                    if (res.CollisionObject is AIPlayer)
                    {
                        break;
                    }

                    if (res.CollisionObject is PlayerClasses.Player)
                    {
                        shouldDie = false;
                    }
                }

                if (shouldDie)
                {
                    IsAlive = false;
                    aliveTime = TimeSpan.Zero;
                }
            }
        }
    }
}
