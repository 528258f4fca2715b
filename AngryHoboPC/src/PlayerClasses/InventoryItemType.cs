/*
 * Separates inventory entries into two kinds: Weapon and Equipment.
 */
namespace AngryHoboPC.PlayerClasses
{
    public enum InventoryItemType
    {
        Weapon,
        Equipment
    }

}
