namespace AngryHoboPC.CommonClasses
{
    /// <summary>
    /// The different types of items which can exist in inventory. 
    /// </summary>
    public enum Items
    {
        /// <summary>
        /// NonWeapon is 0, so a default Items value is NonWeapon.
        /// </summary>
        NonWeapon,
        Shotgun,
        Pistol,
        Grenade,
        Flamethrower,
        PistolAmmo,
        ShotgunAmmo,
        FlamethrowerAmmo,
        SanityDrink,
        MachineGun,
        MachineGunAmmo,
    }
}
