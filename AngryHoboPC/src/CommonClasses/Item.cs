/*
 * Holds the id and owner that every item carries. Both constructors store the id, reuse the item
 * name as the asset name and clear Corporeal, but only the four-argument one records the owning
 * player.
 */
using GardaVo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.CommonClasses
{
    public class Item : BDEPawn
    {

        /// <summary>
        /// Set only by the constructors; ItemId exposes it read-only.
        /// </summary>
        private int _ItemId;

        public int ItemId
        {
            get { return _ItemId; }
        }

        protected PlayerClasses.Player owner;
        public Item(int ItemID, string ItemName, BoundingType type, PlayerClasses.Player Player)
            : base(ItemName, type)
        {
            _ItemId = ItemID;
            AssetName = ItemName;
            this.owner = Player;
            Corporeal = false;
        }
         
        /// <summary>
        /// Without a player, owner stays null, and subclasses must cope with that.
        /// </summary>
        public Item(int ItemID, string ItemName, BoundingType type)
            : base( ItemName, type)
        {
            _ItemId = ItemID;
            AssetName = ItemName;
            Corporeal = false;
        }

    }
}
