/*
 * Builds and runs one playable level. The constructor draws random 3x3 tile grids until every cell
 * is reachable, places the tiles 300 units apart and adds the shared sun and the camera. It then
 * applies a lighting scheme picked by level parity and creates fixed pools of pickup items.
 * LoadContent puts the pooled items into the scene and UnloadContent takes them out, so pickups
 * appear and vanish by flipping IsAlive rather than by adding objects. Each Update grants the
 * level's new weapon or ability once, collects live pickups near the player and, when
 * transitionToNextLevel is set, stops audio and hands control to the main menu.
 */
using System;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using AngryHoboPC.Screens;
using AngryHoboPC.CommonClasses;
using AngryHoboPC.PlayerClasses;
using System.Collections.Generic;
using AngryHoboPC.GameObjects;

namespace AngryHoboPC.Levels
{
    /// <summary>
    /// Relies on BDELevel for the object list, lights, quad tree and per-frame update; the members
    /// here add level layout, lighting choice and pickups.
    /// </summary>
    public class HoboLevel : BDELevel
    {

        Player playerOne;
        public int LevelNumber;

        MainMenu mainMenu;

        /// <summary>
        /// Radius in world units within which a live pickup is collected; Update checks it with
        /// Vector3.Distance.
        /// </summary>
        private float PickupDistance = 12;
        /// <summary>
        /// Counts live pickups of every type together: ActivateDrop raises it and pickups in Update
        /// lower it.
        /// </summary>
        private int itemsOnGround = 0;
        /// <summary>
        /// AddItemDrop refuses new drops at this count, and it is also the size of each pool, so no
        /// pool can run out while the cap holds.
        /// </summary>
        private int MaxItemsOnGround = 3;

        /// <summary>
        /// Counts Update calls; pickups are ignored until it passes 100.
        /// </summary>
        int frameCount = 0;

        /// <summary>
        /// Static, so the value is shared by every instance and persists between levels; the
        /// constructor overwrites it by level parity and IncrementLightScheme cycles it from 1 to
        /// MaxLightingScheme.
        /// </summary>
        public static int LightingScheme = 3;
        public static int MaxLightingScheme = 4;

        List<int> removeItems;

        /// <summary>
        /// Receives each pickup sound cue through PlayCue's ref argument and is overwritten on
        /// every pickup.
        /// </summary>
        Cue ItemPickup;

        /// <summary>
        /// Four pools of reusable pickups, one per type, each holding MaxItemsOnGround items
        /// created dead at the origin.
        /// </summary>
        List<Item> machinegunAmmo;
        List<Item> shotgunAmmo;
        List<Item> flamethrowerAmmo;
        List<Item> hoboJuice;

        public string EnemyCountString { get; set; }

        /// <summary>
        /// Seeded with 1, so its draws, such as the scheme 3 sun colour, repeat identically on
        /// every build; dropRandom below is static and unseeded and is shared by all levels.
        /// </summary>
        Random rand;
        static Random dropRandom = new Random();

        /// <summary>
        /// Not changed in this class; RemainingEnemiesCount reports whatever other code stores
        /// here.
        /// </summary>
        public int EnemyCount = 0;

        /// <summary>
        /// Filled by PlayCue through ref on the first Update and stopped in NextLevel.
        /// </summary>
        public Cue levelMusic;
        /// <summary>
        /// Set from outside and checked at the end of Update, after base.Update, so a request made
        /// during the base update is acted on in the same frame.
        /// </summary>
        public bool transitionToNextLevel = false;

        /// <summary>
        /// True until the first Update runs its one-time level start block.
        /// </summary>
        bool starting = true;

        public HoboLevel(MainMenu mainMenu, Player playerOne, int levelNumber)
            : base(playerOne)
        {
            rand = new Random(1);

            EnableBloom = true;
            
            UseQuadTree = true;
            StaggerAmount = 2;

            // Draws and discards one value, so later draws from rand start at the second value of
            // the seed-1 sequence.
            rand.Next(0, 2);
                        
            //Assign the local variables to all of the parameters on the constructor.  Assign any defaults.
            this.playerOne = playerOne;
            
            //Add Player's to the game object.

            //Set up Player 1's controls and character.
            AddGameObject(playerOne);   
            
            //This is the level building code.    
            //Our level will be made up of different tiles that fit together

            //This tilemap should work for a 4x4 but it's really slow to boot up
            //This works for a 3x3

            navMesh = new HoboNavMesh(this);
            
            this.mainMenu = mainMenu;

            LevelNumber = levelNumber;

            // Odd level numbers start with scheme 3 (tinted sun) and even ones with scheme 2 (sun
            // off, point lights at radius 130); for example, level 4 gives 2.
            if (levelNumber % 2 == 1)
            {
                LightingScheme = 3;
            }
            else
            {
                LightingScheme = 2;
            }

            removeItems = new List<int>();

            // Unmutes the shared audio engine each time a level is built.
            GalnoTroGame.AudioEngine.Mute = false;

            ShowOctree = false;
            

            // Unseeded, unlike rand, so each build gets a different tile layout.
            Random r = new Random();

            // Each tile type appears once in this list; CreateLevel may put the same instance in
            // several cells, and the loop below places it once per cell.
            List<LevelTile> tiles = new List<LevelTile>();
            tiles.Add(new Tile1());
            tiles.Add(new Tile2());
            tiles.Add(new Tile3());
            tiles.Add(new Tile4());
            tiles.Add(new Tile5());
            tiles.Add(new Tile6());
            tiles.Add(new Tile7());
            tiles.Add(new Tile8());
            tiles.Add(new Tile9());
            tiles.Add(new Tile10());
            tiles.Add(new Tile11());
            
            // Side length of the square grid; LegitimateLayout closes at most 21 cells before its
            // cap stops it, so only sizes up to 4 can ever pass the loop below.
            int LevelSize = 3;
            //Create a level
            LevelTile[,] level = null;


            // Redraws whole grids until one passes the reachability check; CreateLevel only
            // matches each cell against its upper and left neighbours and the borders, so a grid
            // it returns can still hold cells that cannot be reached.
            do{
                level = CreateLevel(LevelSize, r, tiles);
            }
            while (LegitimateLayout(level) == false);

            //Create the level in the game space
            if (level != null)
            {
                for (int i = 0; i < level.GetLength(0); i++)
                {
                    for (int j = 0; j < level.GetLength(1); j++)
                    {
                        // Row i maps to Z and column j to X, 300 units per cell, so cell [2,1]
                        // goes to (300, 0, 600); the last argument works out to LevelNumber * 20,
                        // for example 60 on level 3.
                        level[i, j].CreateLevelTile(this, new Vector3(j * 300, 0, i * 300), ((LevelNumber -1) * 20) + 20);
                    }
                }
            }

            Sun sun = null;
            
            // LevelTile.Sun is static, so the first level creates the sun and later levels reuse
            // the same object, each adding it as a light to its own level.
            if (LevelTile.Sun == null)
            {
                sun = new Sun();
                LevelTile.Sun = sun;
            }
            else
            {
                sun = LevelTile.Sun;
            }

            AddLight(sun);

            // The overhead camera is given the player and this level and becomes the game's active
            // camera.
            GalnoTroGame.ActiveCamera = new OverheadCamera(playerOne, this);

            //Put the character in position
            playerOne.Position = new Vector3(0, 20, 55);

            // Runs after the tiles and the sun are added, because it walks AllLevelObjects and
            // AllLevelLights and only affects what is already there.
            SetLightingScheme();

            // The pools must exist before LoadContent, which adds their items to the level.
            InitializeItemDropPools();
        }

        public override void LoadContent()
        {
            // Adds every pooled item as a game object while it is still dead at the origin, so
            // later drops only need to revive one.
            base.LoadContent();

            foreach (Item item in machinegunAmmo)
            {
                AddGameObject(item);
            }

            foreach (Item item in flamethrowerAmmo)
            {
                AddGameObject(item);
            }

            foreach (Item item in shotgunAmmo)
            {
                AddGameObject(item);
            }

            foreach (Item item in hoboJuice)
            {
                AddGameObject(item);
            }

            // Sets rich presence for the gamer signed in on the controlling pad to show this level
            // number; the loop stops at the first match and does nothing if no such gamer is
            // signed in.
            foreach (SignedInGamer sig in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
            {
                if (sig.PlayerIndex == PressStartScreen.ControllingPlayerIndex)
                {
                    sig.Presence.PresenceMode = GamerPresenceMode.Level;
                    sig.Presence.PresenceValue = LevelNumber;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the same pooled items that LoadContent added, before the base class unloads the
        /// rest.
        /// </summary>
        public override void UnloadContent()
        {

            foreach (Item item in machinegunAmmo)
            {
                RemoveGameObject(item);
            }

            foreach (Item item in flamethrowerAmmo)
            {
                RemoveGameObject(item);
            }

            foreach (Item item in shotgunAmmo)
            {
                RemoveGameObject(item);
            }

            foreach (Item item in hoboJuice)
            {
                RemoveGameObject(item);
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Stops this level's music cue if it is playing, then all other sound, before the main
        /// menu moves on to the next level.
        /// </summary>
        public void NextLevel()
        {
            if (levelMusic != null)
            {
                if (levelMusic.IsPlaying)
                {
                    levelMusic.Stop(AudioStopOptions.AsAuthored);
                } 
            }

            GalnoTroGame.AudioEngine.StopAudio();  //Stop all audio

            mainMenu.NextLevel();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // Starts the music on the first update rather than in the constructor; PlayCue stores
            // the cue through ref, so this runs only while the cue is still null.
            if (levelMusic == null)
            {
                GalnoTroGame.AudioEngine.PlayCue("LevelMusic", ref levelMusic);
            }

            // One-time level start. Levels 2 to 6 each unlock one item, shown on a NewItemScreen
            // and granted to the inventory at once, and other levels add nothing. The first
            // NewItemScreen argument is true for weapons and false for abilities.
            if(starting)
            {
                starting = false;

                switch (LevelNumber)
                {

                    case 2:
                        GalnoTroGame.ScreenManager.AddScreen(new NewItemScreen(true, (int)Items.Shotgun), null);
                        playerOne.PlayerInventory.AddWeaponToInventory((int)Items.Shotgun);
                        break;
                    case 3:
                        GalnoTroGame.ScreenManager.AddScreen(new NewItemScreen(false, (int)Abilities.Gas), null);
                        playerOne.PlayerInventory.GrantPlayerAbility(Abilities.Gas);
                        break;
                    case 4:
                        GalnoTroGame.ScreenManager.AddScreen(new NewItemScreen(true, (int)Items.Flamethrower), null);
                        playerOne.PlayerInventory.AddWeaponToInventory((int)Items.Flamethrower);
                        break;
                    case 5:
                        GalnoTroGame.ScreenManager.AddScreen(new NewItemScreen(false, (int)Abilities.Stank), null);
                        playerOne.PlayerInventory.GrantPlayerAbility(Abilities.Stank);
                        break;
                    case 6:
                        GalnoTroGame.ScreenManager.AddScreen(new NewItemScreen(true, (int)Items.MachineGun), null);
                        playerOne.PlayerInventory.AddWeaponToInventory((int)Items.MachineGun);
                        break;
                    default:
                        break;
                }
                // Resets facing, state and the three abilities' Used flags, so none of these carry
                // over from the previous level.
                playerOne.Yaw = playerOne.InitialYaw;
                playerOne.CurrentState = AngryHoboPC.PlayerClasses.Player.PlayerState.Standing;
                playerOne.PlayerInventory.hoboBreath.Used = false;
                playerOne.PlayerInventory.hoboGas.Used = false;
                playerOne.PlayerInventory.hoboStank.Used = false;

            }

            // Post-increment compares the old value, so pickups start on the 102nd call; before
            // that, items are not collected even if the player stands on them.
            if (frameCount++ > 100)
            {
                removeItems.Clear();
                // Each pool is checked the same way. A live item within PickupDistance gives its
                // reward (40 machine gun rounds, 7 shotgun shells, 50 flamethrower ammo or 1
                // sanity juice), is killed and moved back to the origin, and frees one slot of the
                // shared on-ground count.
                foreach (Item item in machinegunAmmo)
                {
                    if (item.IsAlive && Vector3.Distance(playerOne.Position, item.Position) <= PickupDistance)
                    {
                        playerOne.PlayerInventory.AddAmmoToWeapon(Items.MachineGun, 40);
                        item.IsAlive = false;
                        item.Position = Vector3.Zero;
                        itemsOnGround--;
                        GalnoTroGame.AudioEngine.PlayCue("Pickup", ref ItemPickup);
                    }
                }

                foreach (Item item in shotgunAmmo)
                {
                    if (item.IsAlive && Vector3.Distance(playerOne.Position, item.Position) <= PickupDistance)
                    {
                        playerOne.PlayerInventory.AddAmmoToWeapon(Items.Shotgun, 7);
                        item.IsAlive = false;
                        item.Position = Vector3.Zero;
                        itemsOnGround--;
                        GalnoTroGame.AudioEngine.PlayCue("Pickup", ref ItemPickup);
                    }
                }

                foreach (Item item in flamethrowerAmmo)
                {
                    if (item.IsAlive && Vector3.Distance(playerOne.Position, item.Position) <= PickupDistance)
                    {
                        playerOne.PlayerInventory.AddAmmoToWeapon(Items.Flamethrower, 50);
                        item.IsAlive = false;
                        item.Position = Vector3.Zero;
                        itemsOnGround--;
                        GalnoTroGame.AudioEngine.PlayCue("Pickup", ref ItemPickup);
                    }
                }

                foreach (Item item in hoboJuice)
                {
                    if (item.IsAlive && Vector3.Distance(playerOne.Position, item.Position) <= PickupDistance)
                    {
                        playerOne.PlayerInventory.AddSanityJuice(1);
                        item.IsAlive = false;
                        item.Position = Vector3.Zero;
                        itemsOnGround--;
                        GalnoTroGame.AudioEngine.PlayCue("Pickup", ref ItemPickup);
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (transitionToNextLevel)
           {
               NextLevel();
           }
        }

        /// <summary>
        /// Rolls dropType from 0 to InventoryWeaponCount inclusive, so holding more weapons opens
        /// more cases; for example, a count of 1 rolls 0 or 1. Each case falls through its own
        /// chain of owned weapons to a 50% chance of sanity juice, so a roll can also drop nothing.
        /// </summary>
        public void AddItemDrop(Vector3 location)
        {
            // Cap over all pickup types: with three items already on the ground, no roll is made.
            if (itemsOnGround >= MaxItemsOnGround)
                return;

            // One generator for every drop, so kills close together still roll independently.
            Random rand = dropRandom;

            int dropType = rand.Next(playerOne.PlayerInventory.InventoryWeaponCount + 1);

            switch (dropType)
            {
                case 0:
                    // In case 0 the flamethrower branch needs both ownership and a coin flip, and
                    // a failed flip moves on to the shotgun check; with flamethrower and shotgun
                    // but no machine gun, each ammo type comes out half the time.
                    if (playerOne.PlayerInventory.InventoryContainsWeapon(Items.MachineGun))
                    {
                        //Add Machinegun ammo
                        ActivateDrop(Items.MachineGunAmmo, location);
                    }
                    else if (playerOne.PlayerInventory.InventoryContainsWeapon(Items.Flamethrower) && rand.Next(2) == 0)
                    {
                        //Add flamethrower ammo
                        ActivateDrop(Items.FlamethrowerAmmo, location);
                    }
                    else if (playerOne.PlayerInventory.InventoryContainsWeapon(Items.Shotgun))
                    {
                        //Add Shotgun ammo
                        ActivateDrop(Items.ShotgunAmmo, location);
                    }
                    else if (rand.Next(2) == 0)
                    {
                        ActivateDrop(Items.SanityDrink, location);
                    }
                    break;
                case 1:
                    if (playerOne.PlayerInventory.InventoryContainsWeapon(Items.Flamethrower))
                    {
                        //Add flamethrower ammo
                        ActivateDrop(Items.FlamethrowerAmmo, location);
                    }
                    else if (playerOne.PlayerInventory.InventoryContainsWeapon(Items.Shotgun))
                    {
                        //Add Shotgun ammo
                        ActivateDrop(Items.ShotgunAmmo, location);
                    }
                    else if (rand.Next(2) == 0)
                    {
                        ActivateDrop(Items.SanityDrink, location);
                    }
                    break;
                case 2:
                    if (playerOne.PlayerInventory.InventoryContainsWeapon(Items.Shotgun))
                    {
                        //Add Shotgun ammo
                        ActivateDrop(Items.ShotgunAmmo, location);
                    }
                    else if (rand.Next(2) == 0)
                    {
                        ActivateDrop(Items.SanityDrink, location);
                    }
                    break;
                // Reached only when InventoryWeaponCount is at least 3, and it never gives ammo.
                case 3:
                    if (rand.Next(2) == 0)
                    {
                        ActivateDrop(Items.SanityDrink, location);
                    }
                    break;

            }
        }

        public int RemainingEnemiesCount()
        {
            return EnemyCount;
        }

        /// <summary>
        /// Create the random level layout
        /// </summary>
        private LevelTile[,] CreateLevel(int LevelSize, Random randomHelper, List<LevelTile> tiles)
        {
            // Fills the grid row by row, left to right, so when a cell is chosen only its upper
            // and left neighbours exist, and those are the only neighbours it is matched against.
            LevelTile[,] level = new LevelTile[LevelSize, LevelSize];
            
            for (int loopRows = 0; loopRows < LevelSize; loopRows++)
            {
                for (int loopCols = 0; loopCols < LevelSize; loopCols++)
                {
                    bool tileFits = false;
                    
                    
                    int tileIndex = 0;
                    
                    // Draws tiles at random until one passes every check and never gives up, so
                    // the tile set must hold a fitting tile for every position, corners included.
                    while (tileFits == false)
                    {
                        tileFits = true; //Default
                        tileIndex = randomHelper.Next(tiles.Count);
                        LevelTile tileProspect = tiles[tileIndex];
                        
                        /* Tile generation requirements:
                         * 
                         * All adjacent sides of two tiles need to line up
                         * -If tiles are in the corners of the level they can only have sides that face
                         * two open sides
                         *           -------
                         *   ---    |       |
                         *  |        ---     |
                         *          |       |
                         * 
                         * -If tiles are on the edge of the level, they can only have the inner most side open
                         * 
                        */

                        //Check for the tile above this one being open at the bottom
                        if (loopRows > 0 && level[loopRows - 1, loopCols].OpenBottom == true && tileProspect.OpenTop == false)
                            tileFits = false;
                        //Check for the tile to the left being open to the right
                        if (loopCols > 0 && level[loopRows, loopCols - 1].OpenRight == true && tileProspect.OpenLeft == false)
                            tileFits = false;
                        //Check for a tile on the right edge being closed on the right
                        if (loopCols == LevelSize - 1 && (tileProspect.OpenRight == true || tileProspect.ValidEdge == false))
                            tileFits = false;
                        //Check for a tile on the bottom edge being closed at the bottom
                        if (loopRows == LevelSize - 1 && (tileProspect.OpenBottom == true || tileProspect.ValidEdge == false))
                            tileFits = false;
                        //Check for a tile on the top edge being closed at the top
                        if (loopRows == 0 && (tileProspect.OpenTop == true || tileProspect.ValidEdge == false))
                            tileFits = false;
                        //Check for a tile on the left edge being closed on the left
                        if (loopCols == 0 && (tileProspect.OpenLeft == true || tileProspect.ValidEdge == false))
                            tileFits = false;

                        //check for corner tiles being valid at the corners
                        if (loopRows == 0)
                        {
                            // Corner cells must also have ValidCorner set, on top of the two edge
                            // checks they already meet; for example, the top-left corner needs
                            // OpenTop and OpenLeft false and ValidEdge and ValidCorner true.
                            if (loopCols == 0 || loopCols == LevelSize - 1)
                            {
                                if (tileProspect.ValidCorner == false)
                                    tileFits = false;
                            }
                        }

                        if (loopRows == LevelSize - 1)
                        {
                            if (loopCols == 0 || loopCols == LevelSize - 1)
                            {
                                if (tileProspect.ValidCorner == false)
                                    tileFits = false;
                            }
                        }

                    }

                    // Stores the shared instance from the list, not a copy.
                    level[loopRows, loopCols] = tiles[tileIndex];
                }
            }

            return level;
        }

        /// <summary>
        /// Flood fill from cell [0,0], where Vector2.X is the row and Y the column. A neighbour
        /// joins openList only when both facing sides are open and it is neither queued nor closed,
        /// so each cell is closed at most once. The layout passes only if every cell ends up
        /// closed.
        /// </summary>
        private bool LegitimateLayout(LevelTile[,] level)
        {
            //Go through all the squares and make sure they connect to each other
            //Do an A* like search making sure that you can get to every level with this layout

            List<Vector2> openList = new List<Vector2>();
            List<Vector2> closedList = new List<Vector2>();

            Vector2 current = new Vector2(0, 0);

            openList.Add(current);
            Vector2 reference;

            // Caps the number of expansions; a 3x3 grid needs at most 9, so the cap never cuts
            // that search short.
            int max_count = 20;
            int count = 0;

            while (openList.Count > 0)
            {
                // Current moves to the closed list before the cap is checked, so up to 21 cells
                // can be closed before the loop stops.
                closedList.Add(current);
                openList.Remove(current);

                if (count >= max_count)
                    break;

                if (current.X >= 0 && current.X < level.GetLength(0) && current.Y >= 0 && current.Y < level.GetLength(1))
                {
                    LevelTile currentTile = level[(int)current.X, (int)current.Y];


                    if (currentTile.OpenLeft == true && current.Y > 0)
                    {
                        reference = new Vector2(current.X, current.Y - 1);

                        LevelTile neighbourTile = level[(int)current.X, (int)current.Y - 1];

                        if (closedList.Contains(reference) == false && openList.Contains(reference) == false &&
                            neighbourTile.OpenRight == true)
                        {
                            openList.Add(reference);
                        }
                    }
                    if (currentTile.OpenRight == true && current.Y < level.GetLength(1) - 1)
                    {
                        reference = new Vector2(current.X, current.Y + 1);

                        LevelTile neighbourTile = level[(int)current.X, (int)current.Y + 1];

                        if (closedList.Contains(reference) == false && openList.Contains(reference) == false &&
                            neighbourTile.OpenLeft == true)
                        {
                            openList.Add(reference);
                        }
                    }
                    if (currentTile.OpenTop == true && current.X > 0)
                    {
                        reference = new Vector2(current.X - 1, current.Y);

                        LevelTile neighbourTile = level[(int)current.X - 1, (int)current.Y];

                        if (closedList.Contains(reference) == false && openList.Contains(reference) == false &&
                            neighbourTile.OpenBottom == true)
                        {
                            openList.Add(reference);
                        }
                    }
                    if (currentTile.OpenBottom == true && current.X < level.GetLength(0) - 1)
                    {
                        reference = new Vector2(current.X + 1, current.Y);

                        LevelTile neighbourTile = level[(int)current.X + 1, (int)current.Y];

                        if (closedList.Contains(reference) == false && openList.Contains(reference) == false &&
                            neighbourTile.OpenTop == true)
                        {
                            openList.Add(reference);
                        }
                    }
                }

                // Takes the oldest queued cell next, so the search goes breadth first; if nothing
                // is queued, current stays as it is and the loop ends.
                if (openList.Count > 0)
                    current = openList[0];

                count++;
            }

            // For example, if one cell has no matching open side toward any reached neighbour, at
            // most 8 of 9 cells close and the grid is rejected.
            if (closedList.Count == level.GetLength(0) * level.GetLength(1))
                return true;

            return false;
        }

        /// <summary>
        /// Cycles 1, 2, 3, 4 and back to 1, but only changes the number, so SetLightingScheme must
        /// be called afterwards for the change to show.
        /// </summary>
        public void IncrementLightScheme()
        {
            LightingScheme++;

            if (LightingScheme > MaxLightingScheme)
                LightingScheme = 1;
        }

        /// <summary>
        /// Scheme 1 is a white shadowed sun with point lights off and street light shadows off.
        /// Scheme 2 turns the sun and bloom off and lights point lights at radius 130. Scheme 3 is
        /// a tinted sun with bloom on, and 4 turns the sun off with point lights at radius 70.
        /// Schemes 1 and 4 leave EnableBloom as it was, and any other value changes nothing.
        /// </summary>
        public void SetLightingScheme()
        {
            switch (LightingScheme)
            {
                case 1:
                    foreach (BDELevelObject o in AllLevelObjects)
                    {
                        if (o is StreetLight1)
                        {
                            StreetLight1 temp = o as StreetLight1;
                            temp.IsAlive = true;
                            temp.Light.ShadowOn = false;
                        }
                    }

                    foreach (BDELight lights in AllLevelLights)
                    {
                        if (lights is Sun)
                        {
                            lights.IsAlive = true;
                            lights.ShadowOn = true;
                            (lights as Sun).LightColor = Color.White;
                        }

                        if (lights is PointLight)
                        {
                            lights.IsAlive = false;
                        }

                    }

                    break;
                case 2:
                    EnableBloom = false;

                    foreach (BDELevelObject o in AllLevelObjects)
                    {
                        if (o is StreetLight1)
                        {
                            StreetLight1 temp = o as StreetLight1;
                            temp.IsAlive = true;
                            temp.Light.ShadowOn = true;
                        }
                    }

                    foreach (BDELight lights in AllLevelLights)
                    {
                        if (lights is Sun)
                        {
                            lights.IsAlive = false;
                            lights.ShadowOn = true;
                        }

                        if (lights is PointLight)
                        {
                            (lights as PointLight).LightRadius = 130;
                            lights.IsAlive = true;
                        }

                    }

                    break;
                case 3:
                    // Each channel is drawn from 80 to 254, since Next excludes the upper bound,
                    // so the sun is never very dark; with rand seeded at 1, the same colours come
                    // back in the same order on every build.
                    Color color = new Color(rand.Next(80, 255), rand.Next(80, 255), rand.Next(80, 255));

                    EnableBloom = true;

                    foreach (BDELevelObject o in AllLevelObjects)
                    {
                        if (o is StreetLight1)
                        {
                            StreetLight1 temp = o as StreetLight1;
                            temp.IsAlive = true;
                            temp.Light.ShadowOn = true;
                        }
                    }

                    foreach (BDELight lights in AllLevelLights)
                    {
                        if (lights is Sun)
                        {
                            lights.IsAlive = true;
                            lights.ShadowOn = true;
                            (lights as Sun).LightColor = color;
                        }

                        if (lights is PointLight)
                        {
                            lights.IsAlive = false;
                        }

                    }
                    break;
                case 4:
                    foreach (BDELevelObject o in AllLevelObjects)
                    {
                        if (o is StreetLight1)
                        {
                            StreetLight1 temp = o as StreetLight1;
                            temp.IsAlive = true;
                            temp.Light.ShadowOn = true;
                        }
                    }

                    foreach (BDELight lights in AllLevelLights)
                    {
                        if (lights is Sun)
                        {
                            lights.IsAlive = false;
                            lights.ShadowOn = true;
                        }

                        if (lights is PointLight)
                        {
                            (lights as PointLight).LightRadius = 70;
                            lights.IsAlive = true;
                        }

                    }

                    break;
            }
        }

        /// <summary>
        /// Creates MaxItemsOnGround items per pickup type, each dead at the origin; LoadContent
        /// adds them to the level, and ActivateDrop and Update reuse them instead of creating an
        /// object per drop.
        /// </summary>
        private void InitializeItemDropPools()
        {
            machinegunAmmo = new List<Item>();
            shotgunAmmo = new List<Item>();
            flamethrowerAmmo = new List<Item>();
            hoboJuice = new List<Item>();

            for (int x = 0; x < MaxItemsOnGround; x++)
            {
                Item it = new Item((int)Items.MachineGun, "pistoldrop", BDELevelObject.BoundingType.AxisAlignedBox);
                it.IsAlive = false;
                it.Scale = new Vector3(.5f, .5f, .5f);
                it.Position = Vector3.Zero;
                machinegunAmmo.Add(it);

                Item it1 = new Item((int)Items.Shotgun, "shotgundrop", BDELevelObject.BoundingType.AxisAlignedBox);
                it1.IsAlive = false;
                it1.Scale = new Vector3(.2f, .2f, .2f);
                it1.Position = Vector3.Zero;
                shotgunAmmo.Add(it1);

                Item it2 = new Item((int)Items.Flamethrower, "flamedrop", BDELevelObject.BoundingType.AxisAlignedBox);
                it2.IsAlive = false;
                it2.Scale = new Vector3(.2f, .2f, .2f);
                it2.Position = Vector3.Zero;
                flamethrowerAmmo.Add(it2);

                Item it3 = new Item((int)Items.SanityDrink, "sanityjuice", BDELevelObject.BoundingType.AxisAlignedBox);
                it3.IsAlive = false;
                it3.Scale = new Vector3(.5f, .5f, .5f);
                it3.Position = Vector3.Zero;
                hoboJuice.Add(it3);
            }
        }

        /// <summary>
        /// Revives the first dead item in the pool matching type, moves it to pos and counts it as
        /// on the ground; if every item in that pool is alive, nothing happens and the count is
        /// unchanged, and types without a case are ignored.
        /// </summary>
        private void ActivateDrop(Items type, Vector3 pos)
        {
            switch (type)
            {

                case Items.SanityDrink:
                    foreach (Item item in hoboJuice)
                    {
                        if (!item.IsAlive)
                        {
                            item.IsAlive = true;
                            item.Position = pos;
                            itemsOnGround++;
                            break;
                        }
                    }
                    break;
                case Items.ShotgunAmmo:
                    foreach (Item item in shotgunAmmo)
                    {
                        if (!item.IsAlive)
                        {
                            item.IsAlive = true;
                            item.Position = pos;
                            itemsOnGround++;
                            break;
                        }
                    }

                    break;
                case Items.MachineGunAmmo:
                    foreach (Item item in machinegunAmmo)
                    {
                        if (!item.IsAlive)
                        {
                            item.IsAlive = true;
                            item.Position = pos;
                            itemsOnGround++;
                            break;
                        }
                    }
                    break;
                case Items.FlamethrowerAmmo:
                    foreach (Item item in flamethrowerAmmo)
                    {
                        if (!item.IsAlive)
                        {
                            item.IsAlive = true;
                            item.Position = pos;
                            itemsOnGround++;
                            break;
                        }
                    }
                    break;
            }
        }
    }
}
