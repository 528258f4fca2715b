/*
 * Tests the screen manager through a shared game fixture: each test adds screens, advances the
 * game a few frames, and then checks screen state, transition alpha, and input and draw counts.
 * The constructor and Dispose both clear the screens, so every test starts and ends with an empty
 * stack. CountingScreen counts its HandleInput and Draw calls, the menu and loading subclasses
 * only supply constructor arguments, and Press builds the keyboard input.
 */
using System;
using System.Linq;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The manager comes from a static property, so these tests share one game through the
    /// collection fixture, and xUnit does not run them in parallel with each other.
    /// </summary>
    [Collection("Game")]
    public class ScreenTests : IDisposable
    {
        private readonly GameFixture game;
        private readonly BDEScreenManager manager;

        public ScreenTests(GameFixture game)
        {
            this.game = game;
            manager = GalnoTroGame.ScreenManager;
            game.ClearScreens();
        }

        public void Dispose()
        {
            game.ClearScreens();
        }

        private class CountingScreen : BDEGameScreen
        {
            public int Inputs, Draws;

            public CountingScreen(bool popup = false, bool hud = false, double offSeconds = 0)
            {
                IsPopup = popup;
                IsHUD = hud;
                // A short on transition lets a few frames take the screen to Active with full
                // alpha.
                TransitionOnTime = TimeSpan.FromSeconds(0.05);
                TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
            }

            public override void HandleInput(BDEInputState input, GameTime gameTime) { Inputs++; }
            public override void Draw(GameTime gameTime) { Draws++; }
        }

        private class TestMenu : BDEMenuScreen
        {
            public TestMenu() : base("HoboFont", "Title") { }
        }

        private class TestLoadingScreen : BDELoadingScreen
        {
            public TestLoadingScreen(BDEScreenManager manager, params BDEGameScreen[] screens)
                : base(manager, null, false, "HoboFont", screens) { }
        }

        /// <summary>Any player has just pressed the key.</summary>
        private static BDEInputState Press(Keys key)
        {
            BDEInputState input = new BDEInputState();
            // Every player slot gets the key, so a screen controlled by any player index sees it.
            for (int i = 0; i < BDEInputState.MaxInputs; i++)
                input.CurrentKeyboardStates[i] = new KeyboardState(key);
            return input;
        }

        [Fact]
        public void AddedScreenTransitionsOnGetsInputAndDraws()
        {
            CountingScreen screen = new CountingScreen();
            manager.AddScreen(screen, PlayerIndex.Two);

            game.Frames(5);

            Assert.Equal(ScreenState.Active, screen.ScreenState);
            Assert.Equal(1f, screen.TransitionAlpha);
            Assert.True(screen.Inputs > 0);
            Assert.True(screen.Draws > 0);
            Assert.Equal(PlayerIndex.Two, screen.ControllingPlayer);
        }

        [Fact]
        public void MenuMovesSelectionWithWrapSelectsAndCancels()
        {
            TestMenu menu = new TestMenu();
            string[] names = { "A", "B", "C" };
            string picked = null;
            foreach (string name in names)
            {
                BDEMenuEntry entry = new BDEMenuEntry("HoboFont", name);
                // The selecting player is appended to the entry name, so selecting C as player
                // Three gives "CThree".
                entry.Selected += (s, e) => picked = name + e.PlayerIndex;
                menu.MenuEntries.Add(entry);
            }
            manager.AddScreen(menu, PlayerIndex.Three);
            game.Frames(2);
            GameTime time = new GameTime();

            // Up from the first entry wraps to the last.
            menu.HandleInput(Press(Keys.Up), time);
            menu.HandleInput(Press(Keys.Enter), time);
            Assert.Equal("CThree", picked);

            // Down from the first entry moves to B, and Space selects it just as Enter does.
            menu.HandleInput(Press(Keys.Down), time);
            menu.HandleInput(Press(Keys.Space), time);
            Assert.Equal("AThree", picked);

            // Cancel exits the menu, and it has no off transition.
            menu.HandleInput(Press(Keys.Escape), time);
            Assert.DoesNotContain(menu, manager.GetScreens());
        }

        [Fact]
        public void PopupLeavesScreenBelowDrawnAndHudLeavesItInput()
        {
            CountingScreen bottom = new CountingScreen();
            manager.AddScreen(bottom);
            manager.AddScreen(new CountingScreen(hud: true));
            game.Frames(3);
            // The HUD sits on top, yet the bottom screen must keep receiving input.
            int inputs = bottom.Inputs;
            game.Frames(2);
            Assert.True(bottom.Inputs > inputs);

            // A popup on top stops the bottom screen's input but must leave it drawn and Active,
            // which the counts taken after settling frames check.
            manager.AddScreen(new CountingScreen(popup: true));
            game.Frames(3);
            int draws = bottom.Draws;
            inputs = bottom.Inputs;
            game.Frames(2);
            Assert.True(bottom.Draws > draws);
            Assert.Equal(inputs, bottom.Inputs);
            Assert.Equal(ScreenState.Active, bottom.ScreenState);

            // A full screen on top must hide the bottom one, so its draw count stays fixed.
            manager.AddScreen(new CountingScreen());
            game.Frames(3);
            draws = bottom.Draws;
            game.Frames(2);
            Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
            Assert.Equal(draws, bottom.Draws);
        }

        [Fact]
        public void LoadingScreenAddsItsScreensOnlyAfterTheOthersLeft()
        {
            // The one second off transition keeps this screen on the stack for several frames
            // after it exits.
            CountingScreen leaving = new CountingScreen(offSeconds: 1);
            manager.AddScreen(leaving);
            game.Frames(2);

            CountingScreen next = new CountingScreen();
            leaving.ExitScreen();
            manager.AddScreen(new TestLoadingScreen(manager, null, next), PlayerIndex.Two);
            game.Frames(1);
            Assert.DoesNotContain(next, manager.GetScreens());

            // The 200 frame cap makes the test fail rather than hang if the screen is never added.
            for (int i = 0; i < 200 && !manager.GetScreens().Contains(next); i++)
                game.Frames(1);

            // Only the loaded screen may remain, so both the exited screen and the loading screen
            // have left.
            Assert.Equal(new BDEGameScreen[] { next }, manager.GetScreens());
            Assert.Equal(PlayerIndex.Two, next.ControllingPlayer);
        }
    }
}
