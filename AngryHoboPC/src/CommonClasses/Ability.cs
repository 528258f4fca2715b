/*
 * Base for player abilities that are also particle emitters. It holds the owning player,
 * activation state, millisecond timing values and a reusable collision buffer for subclasses such
 * as HoboGas. Update moves StaggerCount through 0..Stagger-1 before the base update. By default a
 * particle is added at Settings.Position with Velocity only while Activated.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using GardaVo;
using Microsoft.Xna.Framework;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Enemies;
#endregion

namespace AngryHoboPC.CommonClasses
{
    public class Ability : BDEParticle
    {
        #region Variables
        public Player player;
        public Vector3 Velocity = Vector3.Zero;
        public bool Used { get; set; }
        public bool Activated = false;
        public TimeSpan ActivatedTime;
        public double AbilityTime = 2000;
        public double AbilityTick = 100;
        private Abilities abilityID;
        protected int StaggerCount;
        /// <summary>
        /// Starting at MinValue makes a subclass's first tick check pass at once, because current
        /// time minus this value is huge.
        /// </summary>
        public TimeSpan TickCounter = TimeSpan.MinValue;
        public Abilities AbilityID { get { return abilityID; } }
        public List<BDECollisionResult> hitResults = new List<BDECollisionResult>(300);
        protected int Stagger = 2;
        #endregion


        public Ability(Player player, Abilities ability)
        {
            this.player = player;
            abilityID = ability;
            Used = false;
        }


        public virtual void Activate(GameTime gameTime)
        {

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // With Stagger 2 the count after each Update runs 1, 0, 1, 0, so an evenness test acts
            // on every other update.
            StaggerCount++;
            if (StaggerCount >= Stagger)
                StaggerCount = 0;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        public override void CreateMoreParticles(GameTime gameTime)
        {
             if (Activated)
            {
                this.AddParticle(Settings.Position, Velocity);
            }
        }
    }
}
