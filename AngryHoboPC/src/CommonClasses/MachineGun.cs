/*
 * Hitscan gun for a player. A shot spends one round and wakes a pooled Projectile as the visible
 * bullet. It then casts a ray along the gun's backward axis and damages the nearest AIPlayer it
 * meets, or sprays dust where the ray hits anything else. Twenty projectiles are created up front
 * and added to the level in LoadContent, so firing never allocates. When all twenty are alive, a
 * shot fires neither a bullet nor a ray.
 */
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Enemies;

namespace AngryHoboPC.CommonClasses
{
    public class MachineGun : Weapon
    {

        List<Projectile> availableBullets;
        List<BDECollisionResult> updateResults;

        Dust dust;

        public MachineGun(Player player)
            : base(9, "machinegun", BoundingType.ObjectAlignedBox, player)
        {
            Scale = new Vector3(1f / 100f, 1f / 100f, 1f / 100f);

            Offset = new Vector3(-1f, 2f, 1f);

            // Start angles are written in degrees and converted to radians.
            InitialPitch = -270f * MathHelper.Pi/180f;
            InitialRoll = 90f * MathHelper.Pi / 180f;
            InitialYaw = 360f * MathHelper.Pi / 180f;

            _FireRate = 200;

            MagazineSize = 10;
            MaxAmmo = 500;
            LeftInMagazine = MagazineSize;
            SetAmmo(500);

            Name = "MachineGun";

            DodgePercent = 20;

            availableBullets = new List<Projectile>();

            // Fixed pool of 20 bullets, parked as not alive until a shot claims one.
            for (int i = 0; i < 20; ++i)
            {
                Projectile e = new Projectile();
                e.IsAlive = false;
                availableBullets.Add(e);
            }

            // Reused for every ray test, with initial room for 300 results.
            updateResults = new List<BDECollisionResult>(300);

            dust = new Dust();
        }


        public override void LoadContent()
        {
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

            RemoveAmmo(1);

            Projectile newP = null;
            // The first bullet found not alive is claimed; it is marked alive before it is
            // positioned.
            foreach (Projectile e in availableBullets)
            {
                if (e.IsAlive == false)
                {
                    newP = e;
                    e.IsAlive = true;
                    break;
                }
            }

            if (newP == null)
                return;


            // Spawn point in gun space: (Down + Forward) * -2 = (0, -1, -1) * -2 = (0, 2, 2),
            // rotated by the gun's orientation and added to its position.
            newP.Position = Position + Vector3.Transform((Vector3.Down + Vector3.Forward) * -2f, Orientation);


            newP.PlayerBelongsTo = this.owner;
            newP.ProjectileInitialOrientation = Orientation;
            newP.Yaw = Yaw;

            PlayCue("PistolShot");

            {
                Ray ray = new Ray(Position, Vector3.Normalize(Orientation.Backward));

                {

                    if (Level.CheckForCollisions(BoundingType.Ray, ray, ref updateResults))
                    {
                        float minDepth = float.MaxValue;

                        BDELevelObject closestCollision = null;

                        // Picks the shallowest hit other than the gun itself; for example, depths
                        // of 12 and 5 select the object at 5.
                        foreach (BDECollisionResult res in updateResults)
                        {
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
                                // Returning here means an enemy hit shows no dust.
                                return;
                            }
                            Vector3 hitPoint = ray.Position + ray.Direction * minDepth;

                            // The dust starts at the hit point and faces back along the ray toward
                            // the shooter.
                            dust.Fire(gameTime, hitPoint, -ray.Direction);
                        }
                        
                    }

                }
            }


        }

    }
}
