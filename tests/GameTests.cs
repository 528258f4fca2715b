using System;
using System.Collections.Generic;
using System.Linq;
using AngryHoboPC.CommonClasses;
using AngryHoboPC.Enemies;
using AngryHoboPC.GameObjects;
using AngryHoboPC.Levels;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Screens;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's own screens, level and player, driven through the screen manager as the
    /// running game drives them.
    /// </summary>
    [Collection("Game")]
    public class GameTests
    {
        private readonly GameFixture game;
        private MainMenu menu;

        public GameTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void StartingTheGamePassesTheSplashAndPressStartToTheMainMenu()
        {
            game.ClearScreens();
            GalnoTroGame.ScreenManager.AddScreen(new GalnoTroGames(), null);

            // The splash lasts five seconds and takes no input.
            game.RunUntil(() => Play.Screens().Any(s => s is PressStartScreen), 400);
            game.HoldKey(Keys.Space, 3);
            game.RunUntil(() => Play.Screens().Any(s => s is MainMenu), 40);

            MainMenu mainMenu = Play.Screens().OfType<MainMenu>().Single();
            Assert.Equal(new[] { "Play Game", "Controls", "Credits", "Buy Game", "Exit" }, mainMenu.MenuEntries.Select(e => e.Text));
            game.ClearScreens();
        }

        [Fact]
        public void PlayGameBuildsAThreeByThreeLevelAndDrawsItLit()
        {
            HoboLevel level = game.PlayLevelOne(out menu);

            // Nine tiles of nine ground slabs; the start tile around the origin has no enemies.
            Assert.Equal(81, level.AllLevelObjects.OfType<Ground1>().Count());
            Assert.True(level.EnemyCount > 0);
            Assert.DoesNotContain(level.AllLevelObjects.OfType<AIPlayer>(), e => e.IsAlive && Math.Abs(e.Position.X) < 150 && Math.Abs(e.Position.Z) < 150);

            game.Frames(2);
            GraphicsDevice device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;
            Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(pixels);
            // The ground under the player, in the middle of the screen, is lit, not black.
            Color centre = pixels[pixels.Length / 2 + device.PresentationParameters.BackBufferWidth / 2];
            Assert.True(centre.R + centre.G + centre.B > 30, "centre pixel " + centre);
        }

        [Fact]
        public void InventoryCyclesOwnedWeaponsAndAbilitiesAndDrinksRaiseSanity()
        {
            Player player = (Player)game.PlayLevelOne(out menu).Player;
            Inventory inventory = player.PlayerInventory;
            GameTime time = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(25));

            Assert.Same(inventory.pistol, inventory.EquippedWeapon);
            inventory.AddWeaponToInventory((int)Items.Shotgun);
            inventory.AddWeaponToInventory((int)Items.Flamethrower);
            inventory.NextWeapon(time);
            Assert.Same(inventory.shotgun, inventory.EquippedWeapon);
            inventory.NextWeapon(time);
            inventory.NextWeapon(time);
            Assert.Same(inventory.pistol, inventory.EquippedWeapon);

            // Breath is first; with Gas owned the search wraps past Breath, the last value.
            Assert.Same(inventory.hoboBreath, inventory.EquippedAbility);
            inventory.GrantPlayerAbility(Abilities.Gas);
            inventory.NextAbility();
            Assert.Same(inventory.hoboGas, inventory.EquippedAbility);
            inventory.NextAbility();
            Assert.Same(inventory.hoboBreath, inventory.EquippedAbility);
            // Previous steps back through the owned abilities in the order they were granted.
            inventory.PreviousAbility();
            Assert.Same(inventory.hoboGas, inventory.EquippedAbility);
            inventory.PreviousAbility();
            Assert.Same(inventory.hoboBreath, inventory.EquippedAbility);

            // U drinks: sanity 80 rises to the cap of 100 and the one drink is spent.
            int drinks = inventory.NumSanityDrinks;
            player.HandleInput(Play.Press(PlayerIndex.One, Keys.U), time);
            Assert.Equal(100, player.Sanity);
            Assert.Equal(drinks - 1, inventory.NumSanityDrinks);
        }

        [Fact]
        public void KillingEveryEnemyLoadsTheNextLevel()
        {
            HoboLevel level = game.PlayLevelOne(out menu);
            Player player = (Player)level.Player;
            GameTime time = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(25));

            // The flamethrower's 100 damage kills any level-1 enemy.
            foreach (AIPlayer enemy in level.AllLevelObjects.OfType<AIPlayer>().Where(e => e.IsAlive).ToList())
                enemy.Damage(player.PlayerInventory.flamethrower, time);
            Assert.Equal(0, level.RemainingEnemiesCount());

            game.RunUntil(() => menu.CurrentLevel != level && menu.CurrentLevel.Loaded, 600);
            Assert.Equal(2, menu.CurrentLevel.LevelNumber);
        }
    }
}
