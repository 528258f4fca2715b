/*
 * Pistol weapon that fires pooled visual bullets and deals damage through an instant ray. The
 * constructor sets the model and its mounting, the fire rate, a 9-round magazine and 1000 ammo,
 * and builds a pool of inactive bullets and a Dust effect. LoadContent hands these to the level.
 * FireWeaponMethod then claims a free bullet, places it, plays the shot sound and casts a ray
 * along Orientation.Backward. The ray damages the nearest AIPlayer, or puts up dust where it hits
 * anything else.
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
    /// <summary>
    /// Semi-automatic weapon that fires pooled visual bullets and applies damage instantly with a
    /// ray.
    /// </summary>
    public class Pistol : Weapon
    {
        List<Projectile> availableBullets;
        List<BDECollisionResult> updateResults;

        Dust dust;

        public Pistol(Player player)
            : base(2, "springfield", BoundingType.ObjectAlignedBox, player)
        {
            Scale = new Vector3(0.12f, 0.12f, 0.12f);

            Offset = new Vector3(-1f, 1f, 5f);
            
            // Degrees are converted to radians, so -90, 90 and 180 become -π/2, π/2 and π.
            InitialPitch = -90f*MathHelper.Pi/180f;
            InitialRoll = 90f * MathHelper.Pi / 180f;
            InitialYaw = 180f * MathHelper.Pi / 180f;

            _FireRate = 250;

            MagazineSize = 9;
            LeftInMagazine = MagazineSize;
            SetAmmo(1000);

            semiAuto = true;

            Name = "Pistol";

            DodgePercent = 20;

            availableBullets = new List<Projectile>();

            // Pool of 10 bullets; with all alive, shots produce no bullet or hit.
            for (int i = 0; i < 10; ++i)
            {
                Projectile e = new Projectile();
                e.IsAlive = false;
                availableBullets.Add(e);
            }


            // Capacity for 300 results is reserved once, and every shot's ray check reuses this
            // list.
            updateResults = new List<BDECollisionResult>(300);

            dust = new Dust();

            
        }

        public override void LoadContent()
        {
            // The base load runs first; after that the bullets and dust join the level once, and
            // shots only toggle IsAlive on them.
            base.LoadContent();

            foreach (Projectile e in availableBullets)
            {
                Level.AddGameObject(e);
            }

            Level.AddParticle(dust);
        }


        protected override void FireWeaponMethod(GameTime gameTime)
        {
            if (_Ammo < 1)
                return;

            // RemoveAmmo is overridden below to do nothing, so this call leaves _Ammo unchanged.
            RemoveAmmo(1);

            Projectile newP = null;
            // The first dead bullet in list order is claimed and marked alive at once.
            // Projectile.Update marks it dead again after 5 seconds or on a hit.
            foreach (Projectile e in availableBullets)
            {
                if (e.IsAlive == false)
                {
                    newP = e;
                    e.IsAlive = true;
                    break;
                }
            }

            // With no free bullet, the method returns before the sound and the ray, so the shot
            // deals no damage.
            if (newP == null)
                return;

            
            // Spawns the bullet two units ahead of and below the weapon along its orientation.
            newP.Position = Position + Vector3.Transform((Vector3.Down + Vector3.Forward)*-2f, Orientation);


            newP.PlayerBelongsTo = this.owner;
            // Projectile.Update moves the bullet by Forward * -600 in this orientation, which is
            // the same backward direction the damage ray uses.
            newP.ProjectileInitialOrientation = Orientation;
            newP.Yaw = Yaw;

            PlayCue("PistolShot");

            {
                // Damage comes from this ray, not from the visible bullet.
                Ray ray = new Ray(Position, Vector3.Normalize(Orientation.Backward));

                {
                    
                    if (Level.CheckForCollisions(BoundingType.Ray, ray, ref updateResults))
                    {
                        // minDepth starts at float.MaxValue, so the first result that is not the
                        // pistol is kept, and on equal depths the earlier result stays.
                        float minDepth = float.MaxValue;

                        BDELevelObject closestCollision = null;

                        foreach (BDECollisionResult res in updateResults)
                        {
                            // Keeps the nearest hit, ignoring the weapon itself.
                            if (res.CollisionDepth < minDepth && res.CollisionObject != this)
                            {
                                minDepth = res.CollisionDepth;
                                closestCollision = res.CollisionObject;
                            }
                        }

                        if (closestCollision != null)
                        {
                            if (closestCollision is AIPlayer)
                            {
                                ((AIPlayer)closestCollision).Damage(this, gameTime);
                                // An enemy hit skips the dust effect.
                                return;
                            }
                            // Treats minDepth as a distance along the unit direction: from (0,0,0)
                            // along (0,0,1) with depth 12, the hit point is (0,0,12).
                            Vector3 hitPoint = ray.Position + ray.Direction * minDepth;

                            // The negated ray direction points the dust back toward the shooter.
                            dust.Fire(gameTime, hitPoint, -ray.Direction);
                        }

                        

                    }

                }
            }
            

        }

        /// <summary>
        /// Overridden to do nothing, so pistol ammo never decreases from the 1000 set at
        /// construction.
        /// </summary>
        protected override void RemoveAmmo(int amount)
        {
        }

        

    }
    






}
