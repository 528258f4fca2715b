using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GardaVo.Extensions
{
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// Determine if player is signed into Live and has the proper permissions to purchase and download content
        /// </summary>
        /// <returns>true if this player can purchase games, false otherwise</returns>
        public static bool CanBuyGame(this PlayerIndex player)
        {
            // The indexer gives null when no gamer is signed in on that controller.
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null) return false;
            if (!gamer.IsSignedInToLive) return false;
            // Signed in to Live alone is not enough; the purchase privilege is also required.
            if (!gamer.Privileges.AllowPurchaseContent) return false;
            return true;
        }
    }
}
