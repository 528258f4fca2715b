/*
 * Holds one instance of every weapon and ability for a player and tracks which are owned, equipped
 * and selected. The constructor builds all the objects. LoadContent must then run once
 * player.Level exists: it registers the weapons as inactive game objects and the abilities as
 * particles, then grants and equips the pistol and the breath ability. Equipping turns IsAlive off
 * on the old item and on for the new one, and it refreshes the player's ammo text. Menu selections
 * move in pages of MaxNumberItemDisplayed, and the sanity drink count is held between 0 and 4 and
 * copied into the player's DrinksCount text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngryHoboPC.CommonClasses;
using Microsoft.Xna.Framework;
using GardaVo;

namespace AngryHoboPC.PlayerClasses
{
    /// <summary>
    /// Represents an instance of an Inventory object
    /// </summary>
    public class Inventory
    {
        #region Variable Declaration

        /// <summary>
        /// The cap that AddSanityJuice applies. It is static, so every inventory shares it.
        /// </summary>
        private static int MaxNumSanityDrinks = 4;

        /// <summary>
        /// The owned abilities, in the order they were granted. PreviousAbility and the menu paging
        /// depend on this list.
        /// </summary>
        private List<Ability> InventoryAbilities;

        /// <summary>
        /// The owned weapons, each wrapped in an InventoryItem. NextWeapon and PreviousWeapon cycle
        /// through them by position in this list.
        /// </summary>
        private List<InventoryItem> InventoryWeapons;

        /// <summary>
        /// A placeholder with ID -1 and no item, so EquippedWeapon returns null until SetWeapon
        /// runs. SetWeapon tests for that null before turning the old weapon off.
        /// </summary>
        private InventoryItem CurrentlyEquippedWeapon = new InventoryItem(-1, InventoryItemType.Weapon, null);

        private Ability CurrentlyEquippedAbility;

        public Player player;

        /// <summary>
        /// The slot on the current page. The increment and decrement methods keep it in 0..4.
        /// </summary>
        private int CurrentlySelectedItem;

        private int CurrentlySelectedWeapon;

        public int FirstDisplayedItemIndex;

        public int FirstDisplayedWeaponIndex;

        /// <summary>
        /// The page size used by NextPage and PreviousPage. The selection clamps use a fixed 4,
        /// which matches a page size of 5.
        /// </summary>
        public int MaxNumberItemDisplayed = 5;
        private int _NumSanityDrinks;

        public Shotgun shotgun;
        public Pistol pistol;
        public Flamethrower flamethrower;
        public MachineGun machinegun;

        public HoboStank hoboStank;
        public HoboBreath hoboBreath;
        public HoboGas hoboGas;

        #endregion

        #region Properties

        public Weapon EquippedWeapon
        {
            get { return CurrentlyEquippedWeapon.AssociatedItem as Weapon; }
        }

        public Ability EquippedAbility
        {
            get { return CurrentlyEquippedAbility; }
        }

        public int SelectedItem
        {
            get { return CurrentlySelectedItem; }
        }

        public int SelectedWeapon
        {
            get { return CurrentlySelectedWeapon; }
        }

        public int InventoryAbilityCount
        {
            get { return InventoryAbilities.Count; }
        }

        public int InventoryWeaponCount
        {
            get { return InventoryWeapons.Count; }
        }

        public List<InventoryItem> Weapons
        {
            get { return InventoryWeapons; }
        }

        public int NumSanityDrinks
        {
            get { return _NumSanityDrinks; }
        }
        #endregion

        #region Constructor
        public Inventory(Player player)
        {
            this.InventoryAbilities = new List<Ability>();

            this.InventoryWeapons = new List<InventoryItem>();

            this.player = player;

            shotgun = new Shotgun(player);
            pistol = new Pistol(player);
            flamethrower = new Flamethrower(player);
            machinegun = new MachineGun(player);

            hoboStank = new HoboStank(player);
            hoboBreath = new HoboBreath(player);
            hoboGas = new HoboGas(player);
            
            // Each change to the count also rewrites the player's DrinksCount text, so the two
            // stay in step.
            _NumSanityDrinks = 1;
            this.player.DrinksCount = "x " + _NumSanityDrinks.ToString();
        }
        #endregion

        #region Load Content

        public void LoadContent()
        {
            PrepWeapon(shotgun);
            PrepWeapon(pistol);
            PrepWeapon(flamethrower);
            PrepWeapon(machinegun);

            // The pistol item is added here rather than through AddWeaponToInventory, which has no
            // pistol case.
            InventoryItem pistolItem = new InventoryItem((int)Items.Pistol, InventoryItemType.Weapon, pistol);
            // The pistol is the first weapon in the list, so this call also registers it with the
            // level and equips it.
            AddInventoryWeaponToInventory(pistolItem);


            // All three abilities become level particles, but only Breath is granted. The other
            // two wait for GrantPlayerAbility.
            player.Level.AddParticle(hoboStank);
            player.Level.AddParticle(hoboBreath);
            player.Level.AddParticle(hoboGas);

            // Breath is the first ability added, so it also becomes the equipped ability.
            AddAbilityToInventory(hoboBreath);

            // This equips the pistol again. The weapon is turned off and back on and the ammo text
            // is refreshed. The game time is null here.
            SetWeapon(CurrentlyEquippedWeapon, null);
        }
        #endregion

        /// <summary>
        /// The weapon joins the level but stays inactive until SetWeapon makes it alive.
        /// </summary>
        private void PrepWeapon(Weapon weap)
        {
            weap.IsAlive = false;
            player.Level.AddGameObject(weap);
        }

        /// <summary>
        /// Returns true for every known ability, even one already owned, because
        /// AddAbilityToInventory's result is ignored. Returns false only for an unlisted enum
        /// value.
        /// </summary>
        public bool GrantPlayerAbility(Abilities a)
        {
            switch (a)
            {
                case Abilities.Breath:
                    AddAbilityToInventory(hoboBreath);
                    break;
                case Abilities.Gas:
                    AddAbilityToInventory(hoboGas);
                    break;
                case Abilities.Stank:
                    AddAbilityToInventory(hoboStank);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// ONLY USE THIS METHOD TO ADD NEW ABILITIES. DO NOT DIRECTLY ADD ABILITIES!
        /// </summary>
        /// <param name="item">Item to add to inventory</param>
        /// <returns></returns>
        private bool AddAbilityToInventory(Ability item)
        {
            // A second add of the same ability is refused. The first ability ever added becomes
            // equipped, but its IsAlive is not changed here.
            if (InventoryAbilities.Contains(item) == false)
            {
                InventoryAbilities.Add(item);

                if (InventoryAbilities.Count == 1)
                {
                    CurrentlyEquippedAbility = item;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Always returns true, even for an unknown ID or a weapon already owned. An ID with no
        /// case adds nothing.
        /// </summary>
        public bool AddWeaponToInventory(int itemID)
        {
            switch (itemID)
            {
                case (int)Items.Shotgun:
                    InventoryItem item = new InventoryItem((int)Items.Shotgun, InventoryItemType.Weapon, shotgun);
                    AddInventoryWeaponToInventory(item);
                    break;
                case (int)Items.MachineGun:
                    InventoryItem gun = new InventoryItem((int)Items.MachineGun, InventoryItemType.Weapon, machinegun);
                    AddInventoryWeaponToInventory(gun);
                    break;
                case (int)Items.Flamethrower:
                    InventoryItem flame = new InventoryItem((int)Items.Flamethrower, InventoryItemType.Weapon, flamethrower);
                    AddInventoryWeaponToInventory(flame);
                    break;
            }

            return true;
        }

        private bool AddInventoryWeaponToInventory(InventoryItem item)
        {
            // An item whose ItemID is 0 is refused before the duplicate check runs.
            if (item.ItemID == 0)
            {
                return false;
            }

            if (CheckInventoryForWeapon(item) == false)
            {
                InventoryWeapons.Add(item);

                // Only the first weapon added is equipped automatically. Later weapons are only
                // added to the list.
                if (InventoryWeapons.Count == 1)
                {
                    player.Level.AddGameObject(item.AssociatedItem as Weapon);
                    SetWeapon(item, null);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// ONLY USE THIS METHOD TO REMOVE NEW ABILITIES. DO NOT DIRECTLY REMOVE ABILITIES!
        /// </summary>
        /// <param name="item">Item to remove from inventory</param>
        /// <returns></returns>
        public bool RemoveAbilityInventory(Ability item)
        {
            // The equipped ability is left as it is, so a removed ability can stay equipped.
            if (InventoryAbilities.Contains(item) == true)
            {
                return InventoryAbilities.Remove(item);
            }

            return false;
        }

        public bool RemoveWeaponFromInventory(InventoryItem item)
        {
            // Ownership is checked by ItemID, but List.Remove looks for the object that was passed
            // in, so a different item with the same ID is not removed and false is returned.
            if (CheckInventoryForWeapon(item) == true)
            {
                return InventoryWeapons.Remove(item);
            }

            return false;
        }

        /// <summary>
        /// Items match by ItemID alone, so any item with the same ID counts as owned.
        /// </summary>
        public bool CheckInventoryForWeapon(InventoryItem item)
        {
            foreach (InventoryItem i in InventoryWeapons)
            {
                if (i.ItemID == item.ItemID)
                {
                    return true;
                }
            }

            return false;
        }

        public void IncrementCurrentlySelectedItem()
        {
            CurrentlySelectedItem++;
            // Give MaxNumberItemDisplayed = 5 and FirstDisplayedItemIndex = 0 and CurrentlySelectedItem = 4:
            // MaxNumberItemDisplayed + FirstDisplayedItemIndex = 5, which is greater than index CurrentlySelectedItem = 4.
            // In other words, the next item is displayed.
            if (CurrentlySelectedItem > 4 && NextPage(InventoryItemType.Equipment))
            {
                // The page turns only if more abilities lie beyond the current page, and the
                // selection then moves to slot 0. For example, with 7 abilities, first index 0 and
                // slot 4, the slot goes to 5, 7 > 0 + 5, the first index becomes 5 and the slot
                // becomes 0. Otherwise the clamp holds the slot at 4.
                CurrentlySelectedItem = 0;
            }

            CurrentlySelectedItem = (int)MathHelper.Clamp(CurrentlySelectedItem, 0, 4);
        }

        public void DecrementCurrentlySelectedItem()
        {
            CurrentlySelectedItem--;
            // Give MaxNumberItemDisplayed = 5, FirstDisplayedItemIndex = 5 and CurrentlySelectedItem = 0:
            // FirstDisplayedItemIndex > 0, so run PreviousPage(), which returns true
            // FirstDisplayedItemIndex becomes 0
            if (CurrentlySelectedItem < 0 && PreviousPage(InventoryItemType.Equipment))
            {
                // After turning back a page, the selection is put on slot 0 of that page, not on
                // its last slot.
                CurrentlySelectedItem = 0;
            }
            CurrentlySelectedItem = (int)MathHelper.Clamp(CurrentlySelectedItem, 0, 4);
        }

        public void IncrementCurrentlySelectedWeapon()
        {
            CurrentlySelectedWeapon++;
            // Give MaxNumberItemDisplayed = 5 and FirstDisplayedWeaponIndex = 0 and CurrentlySelectedWeapon = 4:
            // MaxNumberItemDisplayed + FirstDisplayedWeaponIndex = 5, which is greater than index CurrentlySelectedWeapon = 4.
            // In other words, the next item is displayed.
            if (CurrentlySelectedWeapon > 4 && NextPage(InventoryItemType.Weapon))
            {
                // The same page-forward rule as for abilities, applied to the weapon list and the
                // weapon index.
                CurrentlySelectedWeapon = 0;
            }
            CurrentlySelectedWeapon = (int)MathHelper.Clamp(CurrentlySelectedWeapon, 0, 4);
        }

        public void DecrementCurrentlySelectedWeapon()
        {
            CurrentlySelectedWeapon--;
            // Give MaxNumberItemDisplayed = 5, FirstDisplayedWeaponIndex = 5 and CurrentlySelectedWeapon = 0:
            // FirstDisplayedWeaponIndex > 0, so run PreviousPage(), which returns true
            // FirstDisplayedWeaponIndex becomes 0
            if (CurrentlySelectedWeapon < 0 && PreviousPage(InventoryItemType.Weapon))
            {
                // Turning back a page puts the weapon selection on slot 0 of the earlier page.
                CurrentlySelectedWeapon = 0;
            }
            CurrentlySelectedWeapon = (int)MathHelper.Clamp(CurrentlySelectedWeapon, 0, 4);
        }

        private bool NextPage(InventoryItemType itemType)
        {
            // The counts are read through player.PlayerInventory, not through this object's own
            // fields.
            if (itemType == InventoryItemType.Equipment && (player.PlayerInventory.InventoryAbilities.Count > FirstDisplayedItemIndex + MaxNumberItemDisplayed))
            {
                FirstDisplayedItemIndex = FirstDisplayedItemIndex + MaxNumberItemDisplayed;
                return true;
            }
            else if (itemType == InventoryItemType.Weapon && (player.PlayerInventory.InventoryWeapons.Count > FirstDisplayedWeaponIndex + MaxNumberItemDisplayed))
            {
                FirstDisplayedWeaponIndex = FirstDisplayedWeaponIndex + MaxNumberItemDisplayed;
                return true;
            }
            return false;
        }

        private bool PreviousPage(InventoryItemType itemType)
        {
            if (itemType == InventoryItemType.Equipment && FirstDisplayedItemIndex > 0)
            {
                FirstDisplayedItemIndex = FirstDisplayedItemIndex - MaxNumberItemDisplayed;
                // The clamp limits the first index to 4. From 5 it goes to 0, but from 10 it goes
                // to 5 and is then clamped to 4.
                FirstDisplayedItemIndex = (int)MathHelper.Clamp(FirstDisplayedItemIndex, 0, 4);
                return true;
            }
            else if (itemType == InventoryItemType.Weapon && FirstDisplayedWeaponIndex > 0)
            {
                FirstDisplayedWeaponIndex = FirstDisplayedWeaponIndex - MaxNumberItemDisplayed;
                FirstDisplayedWeaponIndex = (int)MathHelper.Clamp(FirstDisplayedWeaponIndex, 0, 4);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keyed by AbilityID. Dictionary.Add throws on a repeated key, and AddAbilityToInventory
        /// stops the same ability instance from being listed twice.
        /// </summary>
        private Dictionary<int, Ability> GetAbilities()
        {
            Dictionary<int, Ability> currentAbilities = new Dictionary<int, Ability>();

            foreach (Ability a in InventoryAbilities)
            {
                currentAbilities.Add((int)a.AbilityID, a);
            }

            return currentAbilities;
        }

        public void NextAbility()
        {
            Dictionary<int, Ability> currentAbilities = GetAbilities();

            // Searching starts at the next ID and wraps to 0 after Breath, the last value,
            // stopping if it comes back to the current ID.
            int currentIndex = (int)CurrentlyEquippedAbility.AbilityID + 1;
            int maxIndex = (int)Abilities.Breath;

            // With one ability or none, the equipped ability stays as it is.
            if (currentAbilities.Count <= 1)
            {
                return;
            }

            // When Breath is equipped the search starts one past maxIndex, which is not a key, so
            // it wraps to 0. Because at least two abilities are owned, another key is found before
            // the loop reaches the current ID again.
            while (currentAbilities.ContainsKey(currentIndex) == false)
            {
                if (currentIndex >= maxIndex)
                {
                    currentIndex = 0;
                }
                else
                {
                    currentIndex++;
                }

                if (currentIndex == (int)CurrentlyEquippedAbility.AbilityID)
                {
                    break;
                }
            }

            // The range check keeps the indexer from being called with an ID outside 0..Breath.
            if (currentIndex >= 0 && currentIndex <= maxIndex)
                SetAbility(currentAbilities[currentIndex]);
        }

        public void PreviousAbility()
        {
            Dictionary<int, Ability> currentAbilities = GetAbilities();

            // Positions come from the dictionary's enumeration order, not from the ability ID
            // values.
            int selectedItem = 0;

            int count = 0;
            // This counts position in dictionary order, and the ability is then taken by that
            // position.
            foreach (var item in currentAbilities)
            {
                if ((int)this.EquippedAbility.AbilityID == item.Key)
                {
                    selectedItem = count;
                }
                count++;
            }
            // Position 0, which is also the result if the equipped ability was not found, wraps to
            // the last entry. With a single ability the same ability is picked again.
            if (selectedItem == 0)
            {
                selectedItem = currentAbilities.Count - 1;
            }
            else
            {
                selectedItem--;
            }

            SetAbility(currentAbilities.Values.ElementAt(selectedItem));
        }

        public void SetAbility(Ability ability)
        {
            // CurrentlyEquippedAbility must not be null here. Passing in the equipped ability
            // leaves it alive, because it is turned off and then back on.
            CurrentlyEquippedAbility.IsAlive = false;
            CurrentlyEquippedAbility = ability;
            ability.IsAlive = true;
        }

        private Dictionary<int, InventoryItem> GetWeapons()
        {
            Dictionary<int, InventoryItem> currentWeapons = new Dictionary<int, InventoryItem>();

            // The keys are positions in InventoryWeapons. A non-Weapon entry still uses up a
            // position, so the keys can skip numbers.
            int index = -1;
            foreach (InventoryItem i in InventoryWeapons)
            {
                index++;
                if (i.AssociatedItem is Weapon)
                {
                    currentWeapons.Add(index, i);
                }
            }

            return currentWeapons;
        }

        public void NextWeapon(GameTime gameTime)
        {
            Dictionary<int, InventoryItem> currentWeapons = GetWeapons();

            int selectedItem = 0;

            int count = 0;

            // The running count is used as the lookup key, and it equals the key while every entry
            // holds a Weapon.
            foreach (var item in currentWeapons)
            {
                if (this.EquippedWeapon == item.Value.AssociatedItem as Weapon)
                {
                    selectedItem = count;
                }
                count++;
            }

            // With pistol, shotgun and flamethrower owned and the shotgun equipped, position 1
            // becomes 2, so the flamethrower is equipped. From 2, the position wraps to 0.
            if (selectedItem == currentWeapons.Count - 1)
            {
                selectedItem = 0;
            }
            else
            {
                selectedItem++;
            }

            // The reload in progress on the weapon being left is cancelled before the switch.
            EquippedWeapon.CancelReload();
            SetWeapon(currentWeapons[selectedItem], gameTime);
        }

        public void PreviousWeapon(GameTime gameTime)
        {
            Dictionary<int, InventoryItem> currentWeapons = GetWeapons();

            int selectedItem = 0;

            int count = 0;
            foreach (var item in currentWeapons)
            {
                if (this.EquippedWeapon == item.Value.AssociatedItem as Weapon)
                {
                    selectedItem = count;
                }
                count++;
            }
            // The same pistol, shotgun and flamethrower list with the pistol at 0 wraps to 2, so
            // the flamethrower is equipped.
            if (selectedItem == 0)
            {
                selectedItem = currentWeapons.Count - 1;
            }
            else
            {
                selectedItem--;
            }

            EquippedWeapon.CancelReload();
            SetWeapon(currentWeapons[selectedItem], gameTime);
        }

        public void SetWeapon(InventoryItem weapon, GameTime gameTime)
        {
            if (CurrentlyEquippedWeapon.AssociatedItem != null)
            {
                CurrentlyEquippedWeapon.AssociatedItem.IsAlive = false;
            }

            CurrentlyEquippedWeapon = weapon;
            // The item's AssociatedItem must be a Weapon, or the EquippedWeapon reads below get
            // null.
            weapon.AssociatedItem.IsAlive = true;

            // The pistol shows unlimited ammo. Every other weapon shows its current Ammo value.
            if (EquippedWeapon.ItemId == (int)Items.Pistol)
            {
                player.AmmoCount = "x INF";
            }
            else
            {
                player.AmmoCount = "x " + EquippedWeapon.Ammo;
            }

            if (EquippedWeapon.ItemId == (int)Items.Flamethrower)
            {
                // Equipping the flamethrower activates the player's flame backpack. Switching away
                // does not turn it off here.
                player.flameBackpack.Activate();
            }

            // An empty weapon starts reloading as soon as it is equipped, using the gameTime
            // passed in.
            if (EquippedWeapon.NeedsToReload())
            {
                EquippedWeapon.StartReload(gameTime);
            }
        }

        /// <summary>
        /// Returns the first owned item with that ID, or null if none matches.
        /// </summary>
        public InventoryItem FindWeapon(int itemId)
        {
            foreach (InventoryItem i in InventoryWeapons)
            {
                if (itemId == i.ItemID)
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first owned weapon of the requested kind gets the ammo. If none is owned,
        /// nothing happens. The ammo text always shows the equipped weapon, which may not be the
        /// one that was topped up.
        /// </summary>
        public void AddAmmoToWeapon(Items item, int ammoAmount)
        {
            foreach (InventoryItem i in InventoryWeapons)
            {
                Weapon w = i.AssociatedItem as Weapon;
                if (w != null && w.ItemId == (int)item)
                {
                    w.AddAmmo(ammoAmount);
                    if (EquippedWeapon.ItemId == (int)Items.Pistol)
                    {
                        player.AmmoCount = "x INF";
                    }
                    else
                    {
                        player.AmmoCount = "x " + EquippedWeapon.Ammo;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Matches on the Weapon's own ItemId, and skips entries that do not hold a Weapon.
        /// </summary>
        public bool InventoryContainsWeapon(Items item)
        {
            foreach (InventoryItem i in InventoryWeapons)
            {
                Weapon w = i.AssociatedItem as Weapon;
                if (w != null && w.ItemId == (int)item)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddSanityJuice(int value)
        {
            _NumSanityDrinks += value;
            // For example, 3 + 2 = 5 is capped to 4. A negative value is not floored here.
            _NumSanityDrinks = _NumSanityDrinks > MaxNumSanityDrinks ? MaxNumSanityDrinks : _NumSanityDrinks;
            player.DrinksCount = "x " + _NumSanityDrinks.ToString();
        }

        public void RemoveSanityJuice(int value)
        {
            _NumSanityDrinks -= value;
            // For example, 1 - 3 = -2 is raised to 0.
            _NumSanityDrinks = _NumSanityDrinks < 0 ? 0 : _NumSanityDrinks;
            player.DrinksCount = "x " + _NumSanityDrinks.ToString();
        }

    }
}
