/*
 * An item attached to the player that starts hidden. LoadContent loads it, marks it not alive and
 * adds it to the player's level, which must already be set. Activate and Deactivate then show or
 * hide it by switching IsAlive.
 */
using System;
using AngryHoboPC.CommonClasses;
using GardaVo;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.PlayerClasses
{
    public class PlayerBackbackAddon : Item
    {
        Player player;
        public float YawOffset;
        public Vector3 Offset;

        public PlayerBackbackAddon(int ItemID, string BackpackName, BDELevelObject.BoundingType type, Player player)
            : base(ItemID, BackpackName, type)
        {
            Corporeal = false;
            this.player = player;
            YawOffset = 0;
            // Starts pitched by a quarter turn (pi / 2 radians).
            InitialPitch = (float)Math.PI / 2;
            Offset = new Vector3(0, 3.5f, -1);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            IsAlive = false;

            // Adding it to the level here means it is registered even while hidden.
            player.Level.AddGameObject(this);
        }

        public void Activate()
        {
            this.IsAlive = true;
        }

        public void Deactivate()
        {
            this.IsAlive = false;
        }
    }
}
