/*
 * Player actions are tested end to end on the one game shared by the "Game" collection. Each test
 * starts a level through game.PlayLevelOne, which also hands back the MainMenu in menu. The test
 * then steers the game with HoldKey, Frames and RunUntil, or with single presses sent to a screen,
 * and checks the player, level, inventory and screen stack. Because the game, its statics and the
 * screen stack outlive each test, tests that leave menus or game over on the stack end with
 * ClearScreens.
 */
using System;
using System.IO;
using System.Linq;
using AngryHoboPC.CommonClasses;
using AngryHoboPC.Enemies;
using AngryHoboPC.Levels;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Screens;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What a player can do: menus, walking and turning, weapons, abilities, pickups, enemy attacks
    /// up to game over, pause, level rewards and the trial's end. Each goes through the menus and a
    /// level started from Play Game, with real key presses where the game reads the keyboard.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        private readonly GameFixture game;
        private MainMenu menu;
        /// <summary>
        /// This is a fixed step of 25 ms at 10 s total, the same step as the fixture's 40 updates a
        /// second. It is used for calls made outside a frame, such as direct HandleInput and
        /// DecrementSanity.
        /// </summary>
        private static readonly GameTime Time = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(25));

        public JobTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// One press goes straight into the screen's HandleInput with no frame run, so a menu
        /// selection moves at once. Effects that need an update, such as a screen being added or an
        /// exit request, need a later Frames call to show.
        /// </summary>
        private static void Key(BDEGameScreen screen, Keys key)
        {
            screen.HandleInput(Play.Press(PlayerIndex.One, key), Time);
        }

        /// <summary>
        /// Y is dropped so movement checks compare ground-plane travel only; for example (3, 1, 4)
        /// becomes (3, 0, 4), length 5.
        /// </summary>
        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.X, 0, v.Z);
        }

        /// <summary>A living enemy moved to stand distance units ahead of the hobo.</summary>
        private static AIPlayer EnemyAhead(HoboLevel level, float distance, int skip = 0)
        {
            // Dying enemies are skipped so the chosen one can still take damage, and skip picks a
            // second, different enemy. First throws if fewer than skip + 1 enemies are alive.
            AIPlayer enemy = level.AllLevelObjects.OfType<AIPlayer>().Where(e => e.IsAlive && !e.Dying).Skip(skip).First();
            PutAhead(level, enemy, distance);
            return enemy;
        }

        private static void PutAhead(HoboLevel level, AIPlayer enemy, float distance)
        {
            // Orientation.Backward is the way the hobo walks, as the walk test checks, so a
            // negative distance puts the enemy behind. The enemy keeps its own Y, and only X and Z
            // move.
            Vector3 spot = level.Player.Position + level.Player.Orientation.Backward * distance;
            enemy.Position = new Vector3(spot.X, enemy.Position.Y, spot.Z);
        }

        [Fact]
        public void MainMenuOpensControlsAndCreditsBuyDoesNothingAndExitQuits()
        {
            game.ClearScreens();
            // The controlling player is set before the menu is built, and one frame then lets the
            // screen manager update it before any key is sent.
            PressStartScreen.ControllingPlayerIndex = PlayerIndex.One;
            MainMenu main = new MainMenu();
            GalnoTroGame.ScreenManager.AddScreen(main, PlayerIndex.One);
            game.Frames(1);

            // Controls opens over the menu and Space closes it.
            Key(main, Keys.Down);
            Key(main, Keys.Space);
            Assert.IsType<ControlsScreen>(Play.Screens().Last());
            // Closing can take transition frames, so the test waits up to 10 frames for the menu
            // to be on top again.
            game.HoldKey(Keys.Space, 2);
            game.RunUntil(() => Play.Screens().Last() == main, 10);

            // Credits plays the level music until Space closes it.
            Key(main, Keys.Down);
            Key(main, Keys.Space);
            game.Frames(1);
            Assert.IsType<CreditsScreen>(Play.Screens().Last());
            Assert.True(CreditsScreen.creditsMusic.IsPlaying);
            game.HoldKey(Keys.Space, 2);
            game.RunUntil(() => Play.Screens().Last() == main, 10);
            Assert.False(CreditsScreen.creditsMusic.IsPlaying);

            // Buy Game: no gamer can buy, so no marketplace and no sign-in message.
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(written);
            try
            {
                Key(main, Keys.Down);
                Key(main, Keys.Space);
                game.Frames(1);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("", written.ToString());
            Assert.Equal(new BDEGameScreen[] { main }, Play.Screens());

            // Exit, and Escape anywhere on the menu, ask the game to exit (cancelled here).
            int exits = 0;
            // Each exit request is counted and cancelled so the shared game keeps running. The
            // handler is removed in finally so later tests see normal exits.
            EventHandler<ExitingEventArgs> cancel = (s, e) => { exits++; e.Cancel = true; };
            game.Game.Exiting += cancel;
            try
            {
                Key(main, Keys.Down);
                Key(main, Keys.Space);
                game.Frames(1);
                Assert.Equal(1, exits);
                // Up moves off Exit to Buy Game, so the second exit comes from Escape and not from
                // the selected entry.
                Key(main, Keys.Up);
                Key(main, Keys.Escape);
                game.Frames(1);
                Assert.Equal(2, exits);
            }
            finally
            {
                game.Game.Exiting -= cancel;
            }
            game.ClearScreens();
        }

        [Fact]
        public void WWalksTheHoboAlongItsFacingAndTheArrowsTurnIt()
        {
            Player player = (Player)game.PlayLevelOne(out menu).Player;
            game.Frames(5);

            Vector3 start = player.Position;
            Vector3 facing = player.Orientation.Backward;
            game.HoldKey(Keys.W, 6);
            Vector3 moved = Flat(player.Position - start);
            Assert.True(moved.Length() > 3, "moved " + moved);
            // A dot product above 0.95 keeps the walk within about 18 degrees of the facing.
            Assert.True(Vector3.Dot(Vector3.Normalize(moved), facing) > 0.95f, "moved " + moved + " facing " + facing);

            // Left turns the hobo (yaw grows at 4 rad/s); W then walks the new way.
            float yaw = player.Yaw;
            // At 4 rad/s and 25 ms a frame, yaw grows about 0.1 rad each frame, so a 1 rad turn
            // takes about 10 frames; 40 is the cap.
            for (int i = 0; i < 40 && player.Yaw < yaw + 1; i++)
                game.HoldKey(Keys.Left, 1);
            Assert.True(player.Yaw >= yaw + 1);
            Vector3 turned = player.Orientation.Backward;
            // A 1 rad turn gives cos 1 ≈ 0.54, below the 0.6 limit.
            Assert.True(Vector3.Dot(turned, facing) < 0.6f);
            start = player.Position;
            game.HoldKey(Keys.W, 3);
            moved = Flat(player.Position - start);
            Assert.True(Vector3.Dot(Vector3.Normalize(moved), turned) > 0.95f, "moved " + moved + " facing " + turned);
        }

        [Fact]
        public void PistolShotSpendsARoundHitsTheEnemyAheadAndRReloads()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            Weapon pistol = player.PlayerInventory.EquippedWeapon;
            game.Frames(5);
            AIPlayer enemy = EnemyAhead(level, 15);
            int life = enemy.Life;

            game.HoldKey(Keys.F, 1);
            // One frame of F fires once, spending one of the 9 rounds the magazine holds after
            // reload; the pistol's reserve is unlimited.
            Assert.Equal(8, pistol.LeftInMagazine);
            Assert.Equal("x INF", player.AmmoCount);

            // R refills the magazine after the one second reload.
            game.HoldKey(Keys.R, 1);
            Assert.True(pistol.Reloading);
            // The wait is capped at 80 frames, 2 s at 40 updates a second, which covers the one
            // second reload.
            game.RunUntil(() => !pistol.Reloading, 80);
            Assert.Equal(9, pistol.LeftInMagazine);

            // One in five shots is dodged (the enemy side-steps), so shoot until one lands.
            for (int shot = 0; shot < 30 && enemy.Life == life; shot++)
            {
                PutAhead(level, enemy, 15);
                game.HoldKey(Keys.F, 1);
                game.Frames(12);
            }
            Assert.Equal(life - 20, enemy.Life);
            Assert.True(player.PlayerScore >= 5);
        }

        [Fact]
        public void ShotgunBlastHitsEveryEnemyAheadWithoutDodgeAndSpendsAShell()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            player.PlayerInventory.AddWeaponToInventory((int)Items.Shotgun);
            // D1 equips the shotgun just added.
            game.HoldKey(Keys.D1, 1);
            Weapon shotgun = player.PlayerInventory.EquippedWeapon;
            Assert.IsType<Shotgun>(shotgun);
            AIPlayer near = EnemyAhead(level, 15);
            // Skip(1) takes a second enemy and stands it 22 units ahead, behind the first, so one
            // blast must reach both.
            AIPlayer far = EnemyAhead(level, 22, 1);
            int enemies = level.EnemyCount;
            // The octree sees the moved enemies on the next update.
            game.Frames(2);

            game.HoldKey(Keys.F, 1);
            Assert.True(near.Dying && far.Dying);
            // One shell spent leaves 4 in the magazine and 24 in reserve.
            Assert.Equal(4, shotgun.LeftInMagazine);
            Assert.Equal("x 24", player.AmmoCount);
            Assert.Equal("x " + (enemies - 2), level.EnemyCountString);
            Assert.Equal(2 * (5 + 20), player.PlayerScore);
        }

        [Fact]
        public void QBreathesOnTheEnemyAheadAndEmptiesTheChargeAndGasHitsTheEnemyBehind()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            game.Frames(5);
            AIPlayer enemy = EnemyAhead(level, 20);
            int life = enemy.Life;

            game.HoldKey(Keys.Q, 1);
            Assert.True(player.PlayerInventory.hoboBreath.Used);
            // Using the breath empties the ability charge.
            Assert.True(player.AbilityProgress < 0.1f);
            // Damage arrives over the frames that follow, so the test waits up to 40 frames, 1 s.
            game.RunUntil(() => enemy.Life < life, 40);

            // With Gas granted, 2 switches to it, and Q sends it out of the hobo's back.
            player.PlayerInventory.GrantPlayerAbility(Abilities.Gas);
            game.HoldKey(Keys.D2, 1);
            Assert.Same(player.PlayerInventory.hoboGas, player.PlayerInventory.EquippedAbility);
            // The charge emptied by the breath is refilled so Gas can be used at once.
            player.IncrementAbilityProgress(100);
            AIPlayer behind = EnemyAhead(level, -20, 1);
            life = behind.Life;
            game.Frames(2);
            game.HoldKey(Keys.Q, 1);
            game.RunUntil(() => behind.Life < life, 40);
        }

        [Fact]
        public void WalkingOverADroppedDrinkPicksItUp()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            Inventory inventory = player.PlayerInventory;
            // Pickups start about 100 updates into the level; meanwhile no enemy may come and block the walk.
            foreach (AIPlayer enemy in level.AllLevelObjects.OfType<AIPlayer>())
                enemy.Position = new Vector3(600, enemy.Position.Y, 600);
            game.Frames(110);

            // On level 1 a drop is a drink half the time, else nothing.
            Vector3 spot = player.Position + player.Orientation.Backward * 15;
            // The lookup finds a living non-weapon item within 1 unit of the drop point at height
            // 5.
            Func<Item> drink = () => level.AllLevelObjects.OfType<Item>().FirstOrDefault(i => !(i is Weapon) && i.IsAlive && Vector3.Distance(i.Position, new Vector3(spot.X, 5, spot.Z)) < 1);
            // With a drink half the time, 60 drops all coming up empty has odds of 2^-60.
            for (int i = 0; i < 60 && drink() == null; i++)
                level.AddItemDrop(new Vector3(spot.X, 5, spot.Z));
            Item item = drink();
            Assert.NotNull(item);
            int drinks = inventory.NumSanityDrinks;
            game.Frames(3);
            // Three frames at 15 units away pick nothing up; the hobo must reach the item.
            Assert.Equal(drinks, inventory.NumSanityDrinks);

            // W is held one frame at a time until the item is gone, up to 40 frames, so the walk
            // stops as soon as it is collected.
            for (int i = 0; i < 40 && item.IsAlive; i++)
                game.HoldKey(Keys.W, 1);
            Assert.False(item.IsAlive, "hobo " + player.Position + " item " + item.Position);
            Assert.Equal(drinks + 1, inventory.NumSanityDrinks);
            Assert.Equal("x " + (drinks + 1), player.DrinksCount);
        }

        [Fact]
        public void AnEnemyFindsAndHurtsTheHoboLowSanityShowsStaticAndZeroEndsTheGame()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            game.Frames(5);
            EnemyAhead(level, 15);

            game.RunUntil(() => player.Sanity < 80, 200);
            // One blow takes exactly 2 sanity, 80 to 78, which is not yet low enough for static.
            Assert.Equal(78, player.Sanity);
            Assert.False(level.EnableStatic);

            // Taking 60 more leaves 18, and after one frame static is on.
            player.DecrementSanity(60, Time);
            game.Frames(1);
            Assert.True(level.EnableStatic);

            // The enemy's next blows take the last sanity: game over, then a new main menu.
            player.DecrementSanity(16, Time);
            game.RunUntil(() => Play.Screens().Last() is GameOverScreen, 100);
            // Game over returns to a new main menu within 400 frames, 10 s.
            game.RunUntil(() => Play.Screens().Last() is MainMenu, 400);
            game.ClearScreens();
        }

        [Fact]
        public void PPausesTheLevelResumeContinuesAndEndGameEndsIt()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            game.Frames(5);

            // Keyboard-only play, with no pad now or before, does not pause.
            BDEInputState keyboardOnly = new BDEInputState();
            keyboardOnly.CurrentKeyboardStates[0] = new KeyboardState(Keys.W);
            player.HandleInput(keyboardOnly, Time);
            Assert.DoesNotContain(Play.Screens(), s => s is PauseScreen);

            game.HoldKey(Keys.P, 1);
            PauseScreen pause = Assert.IsType<PauseScreen>(Play.Screens().Last());
            Vector3 position = player.Position;
            game.HoldKey(Keys.W, 4);
            // While paused the level does not update, so four frames of W leave the position
            // unchanged.
            Assert.Equal(position, player.Position);

            // Space on the first pause entry resumes.
            Key(pause, Keys.Space);
            game.RunUntil(() => !Play.Screens().Contains(pause), 10);
            game.HoldKey(Keys.W, 4);
            Assert.NotEqual(position, player.Position);
            // The short pause cue played on leaving ends, and the level's audio update disposes it.
            game.RunUntil(() => PauseScreen.pauseMusic.IsDisposed, 400);

            game.HoldKey(Keys.P, 1);
            pause = Assert.IsType<PauseScreen>(Play.Screens().Last());
            // Down selects the second pause entry, which ends the game.
            Key(pause, Keys.Down);
            Key(pause, Keys.Space);
            game.RunUntil(() => Play.Screens().Last() is GameOverScreen, 20);
            game.ClearScreens();
        }

        [Fact]
        public void EachLevelGrantsItsRewardAndTheTrialEndsAfterLevelFive()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Inventory inventory = ((Player)level.Player).PlayerInventory;
            // Index n - 2 holds level n's reward: the shotgun at 2, a second ability at 3, the
            // flamethrower at 4 and a third ability at 5.
            Func<bool>[] rewards =
            {
                () => inventory.InventoryContainsWeapon(Items.Shotgun),
                () => inventory.InventoryAbilityCount == 2,
                () => inventory.InventoryContainsWeapon(Items.Flamethrower),
                () => inventory.InventoryAbilityCount == 3,
            };
            for (int n = 2; n <= 5; n++)
            {
                // Setting the flag moves the level on without killing its enemies. The wait needs
                // both the new number and its NewItemScreen on top, within 600 frames, 15 s.
                menu.CurrentLevel.transitionToNextLevel = true;
                game.RunUntil(() => menu.CurrentLevel.LevelNumber == n && Play.Screens().Last() is NewItemScreen, 600);
                Assert.True(rewards[n - 2](), "level " + n + " reward");
            }

            // The stand-in runs as an unpaid trial: level 5 cleared shows the buy screen, no level 6.
            level = menu.CurrentLevel;
            level.transitionToNextLevel = true;
            game.RunUntil(() => Play.Screens().Last() is BuyGameScreen, 10);
            // After level 5 the buy screen appears but CurrentLevel keeps the old level, which is
            // no longer on the screen stack.
            Assert.Same(level, menu.CurrentLevel);
            Assert.DoesNotContain(level, Play.Screens());
            game.RunUntil(() => Play.Screens().Last() is MainMenu, 400);
            game.ClearScreens();
        }
    }
}
