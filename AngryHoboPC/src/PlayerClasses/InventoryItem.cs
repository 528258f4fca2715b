/*
 * Holds one inventory entry: an integer ID, an InventoryItemType and the Item it refers to, all
 * set in the constructor. ID and item are read-only afterwards, while ItemType is a public field
 * any caller may change.
 */
using AngryHoboPC.CommonClasses;

namespace AngryHoboPC.PlayerClasses
{
    public class InventoryItem
    {

        private int _ItemID;
        public InventoryItemType ItemType;
        private Item _AssociatedItem;
        public int ItemID
        {
            get
            {
                return _ItemID;
            }
        }
        public Item AssociatedItem
        {
            get
            {
                return _AssociatedItem;
            }
        }
        public InventoryItem(int ItemID, InventoryItemType ItemType, Item AssociatedItem)
        {
            _ItemID = ItemID;
            this.ItemType = ItemType;
            _AssociatedItem = AssociatedItem;
        }

    }
}
