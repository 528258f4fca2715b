/*
 * A player actor on top of BDEActor. Its AI step does nothing, its input hook is left for
 * subclasses, and it updates only while alive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GardaVo
{
    public class BDEPlayer : BDEActor
    {

#region Initialization

        public BDEPlayer(String objectName)
            : base(objectName)
        {
        }

        public BDEPlayer(String objectName, BoundingType type)
            : base(objectName, type)
        {
        }

#endregion

#region Update and Draw

        public virtual void HandleInput(BDEInputState input, GameTime gameTime) { }

        /// <summary>
        /// Overridden as empty, so the actor's AI routine never acts for the player.
        /// </summary>
        public override void HandleAI(GameTime gameTime, List<BDECollisionResult> Collisions) { }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // A dead player skips BDEActor's update entirely, not just its own part.
            if (!IsAlive)
            {
                return;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

#endregion
    }
}
