/*
 * Short-range flame weapon for a player. Each shot spends one ammo and triggers a
 * FlamethrowerFlame particle emitter. It restarts the flame cue only when the cue is not already
 * playing, and damages every AIPlayer that overlaps the weapon's own bounding volume. The emitter
 * is created in the constructor but only joins the owner's level in LoadContent.
 */
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Enemies;

namespace AngryHoboPC.CommonClasses
{
    public class Flamethrower : Weapon
    {
        FlamethrowerFlame flame;

        Cue FlameNoise;

        public Flamethrower(Player player)
            : base(4, "flamethrower-nozzle", BoundingType.ObjectAlignedBox, player)
        {
            Scale = new Vector3(1f, 1f, 1f);

            Offset = new Vector3(-1f, 1f, 5f);

            YawOffset = -1.5f;

            MagazineSize = 1000;
            LeftInMagazine = MagazineSize;
            SetAmmo(100);

            DodgePercent = 0;

            InitialPitch = 90f * MathHelper.Pi / 180f;

            Name = "flamethrower-nozzle";

            // Non-corporeal box placed 3000 units out along the nozzle's local X axis; this
            // volume, not a ray, decides what the flame touches.
            BDEObjectOrientedBoundingBox bb = new BDEObjectOrientedBoundingBox(new Vector3(3000f, 0f, 0f), new Vector3(2000f, 300f, 300f), Quaternion.Identity);
            SetOOBoundingBox(bb);


            SetBoundingSphere(new BoundingSphere(new Vector3(30f, 0f, 0f), 30f));

            _FireRate = 200;

            flame = new FlamethrowerFlame(this);

            Corporeal = false;
        }

        public override void LoadContent()
        {
            owner.Level.AddParticle(flame);
            

            base.LoadContent();
        }

        
        protected override void FireWeaponMethod(GameTime gameTime)
        {
            if (Ammo < 1)
                return;

            RemoveAmmo(1);

            flame.Fire(gameTime);

            Vector3 ourPos = Position;

            // Restarting only when the cue is missing or stopped keeps rapid shots from stacking
            // overlapping copies of the sound.
            if (FlameNoise == null || !FlameNoise.IsPlaying)
                PlayCue("Flamethrower", ref FlameNoise);

            fireweaponResults.Clear();
            if (!Level.CheckForCollisions(this, ref ourPos, ref fireweaponResults))
            {
                return;
            }

            // Every AIPlayer in the results is damaged, so one shot can hurt several enemies at
            // once.
            foreach (BDECollisionResult res in fireweaponResults)
            {
                if (res.CollisionObject is AIPlayer)
                {
                    ((AIPlayer)res.CollisionObject).Damage(this, gameTime);
                }
            }
        }

    }
}
