/*
 * Event arguments that carry which player raised an event; the PlayerIndex is fixed in the
 * constructor and exposed read-only, so handlers cannot change it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    public class BDEPlayerIndexEventArgs : EventArgs
    {
        // Fields
        private PlayerIndex playerIndex;

        // Constructors
        public BDEPlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        // Properties
        public PlayerIndex PlayerIndex
        {
            get
            {
                return playerIndex;
            }
        }
    }
}
