/*
 * Shotgun weapon with a five-round magazine, 25 ammo and semi-automatic fire. Its smoke emitter is
 * registered with the level in LoadContent before the base load. Each shot sets a large damage
 * sphere and returns if ammo is below one. Otherwise it spends a round, fires the smoke and sound,
 * and damages every AIPlayer the sphere query reports.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Enemies;

namespace AngryHoboPC.CommonClasses
{
    public class Shotgun : Weapon
    {
        private ShotgunSmoke smoke;

        public Shotgun(Player player)
            : base(1, "shotgun", BoundingType.Sphere, player)
        {
            Scale = new Vector3(0.01f, 0.015f, 0.03f);
            Offset = new Vector3(-1.25f, 2.5f, 2f);
            YawOffset = -1.5f;
            MagazineSize = 5;
            LeftInMagazine = this.MagazineSize;
            SetAmmo(25);
            _FireRate = 1000f;
            // The player's input code fires semi-automatic weapons only on a fresh press of F or
            // the right trigger.
            semiAuto = true;
            DodgePercent = 0;

            BDEObjectOrientedBoundingBox box = new BDEObjectOrientedBoundingBox(new Vector3(3000, 0, 0),
               new Vector3(2000,300,300), Quaternion.Identity);
            SetOOBoundingBox(box);
            SetBoundingSphere(new BoundingSphere(new Vector3(0, 0, 0), 200));
            smoke = new ShotgunSmoke(this);
            this.Corporeal = false;
        }

        public override void LoadContent()
        {
            owner.Level.AddParticle(smoke);
            base.LoadContent();
        }

        /// <summary>
        /// Fires the shotgun
        /// </summary>
        protected override void FireWeaponMethod(GameTime gameTime)
        {
            // Replaces the constructor's 200-radius sphere at the origin with one of radius 1000
            // centred at (3000, 0, 0). This runs even when ammo is out.
            SetBoundingSphere(new BoundingSphere(new Vector3(3000, 0, 0), 1000));

            if (Ammo < 1)
                return;

            RemoveAmmo(1);
            smoke.Fire(gameTime);
            PlayCue("Shotgun");

            // Empties the reused list before it is passed by ref to the query.
            fireweaponResults.Clear();

            if (Level.CheckForCollisions(BoundingType.Sphere, BoundingSphere, ref fireweaponResults))
            {
                foreach (BDECollisionResult result in fireweaponResults)
                {
                    if(result.CollisionObject is AIPlayer)
                    {
                        ((AIPlayer)result.CollisionObject).Damage(this, gameTime);
                    }
                }
            }
        }
    }
}
