using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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
    /// Drives the shared game as a player would: real key presses, a pad in slot One, and a new
    /// game started from the main menu's Play Game entry.
    /// </summary>
    public static class Play
    {
        private delegate int AttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string path, int flags);

        public static BDEGameScreen[] Screens()
        {
            return GalnoTroGame.ScreenManager.GetScreens();
        }

        public static void RunUntil(this GameFixture game, Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                game.Frames(1);
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        /// <summary>Holds a key on MonoGame's own keyboard, as a key press would.</summary>
        public static void HoldKey(this GameFixture game, Keys key, int frames)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            keys.Add(key);
            game.Frames(frames);
            keys.Remove(key);
        }

        /// <summary>An input state in which player has just pressed key, with idle connected pads.</summary>
        public static BDEInputState Press(PlayerIndex player, Keys key)
        {
            BDEInputState input = new BDEInputState();
            GamePadState pad = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
            for (int i = 0; i < BDEInputState.MaxInputs; i++)
            {
                input.CurrentGamePadStates[i] = pad;
                input.LastGamePadStates[i] = pad;
            }
            input.CurrentKeyboardStates[(int)player] = new KeyboardState(key);
            return input;
        }

        /// <summary>
        /// Plugs an idle virtual controller into MonoGame's SDL (as stubs/GamePadHook does for
        /// the game), so play runs as with a pad plugged in.
        /// </summary>
        public static void PlugInPad()
        {
            if (GamePad.GetState(PlayerIndex.One).IsConnected)
                return;
            IntPtr sdl = dlopen("libSDL2-2.0.so.0", 0x1 | 0x4);
            Marshal.GetDelegateForFunctionPointer<AttachVirtual>(NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual"))(1, 6, 15, 0);
            // The game's event loop would pick the device up; RunOneFrame does not pump events.
            typeof(Keyboard).Assembly.GetType("Microsoft.Xna.Framework.Input.Joystick").GetMethod("AddDevices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.True(GamePad.GetState(PlayerIndex.One).IsConnected);
        }

        /// <summary>A new game's level 1, started from the main menu's Play Game entry.</summary>
        public static HoboLevel PlayLevelOne(this GameFixture game, out MainMenu menu)
        {
            PlugInPad();
            game.ClearScreens();
            PressStartScreen.ControllingPlayerIndex = PlayerIndex.One;
            MainMenu mainMenu = menu = new MainMenu();
            GalnoTroGame.ScreenManager.AddScreen(menu, PlayerIndex.One);
            game.Frames(1);
            menu.HandleInput(Press(PlayerIndex.One, Keys.Space), new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(25)));
            game.RunUntil(() => mainMenu.CurrentLevel.Loaded && Screens().Last() is HUD, 400);
            return mainMenu.CurrentLevel;
        }
    }
}
