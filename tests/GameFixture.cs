using System;
using GardaVo;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One game for every test that needs a device, content or the screen manager, joined as
    /// Program.Main joins it: a GalnoTroGame at 40 updates a second with the XACT banks.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly GalnoTroGame Game;

        public GameFixture()
        {
            Game = new GalnoTroGame(40);
            GalnoTroGame.Game = Game;
            GalnoTroGame.AudioEngine.Initialize("Content\\Sound\\HoboSound", "Content\\Sound\\HoboSounds", "Content\\Sound\\HoboWaves");
            Game.RunOneFrame();
        }

        /// <summary>Runs whole frames (update and draw), each a fixed step of game time.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Removes every screen, so a test starts from an empty stack.</summary>
        public void ClearScreens()
        {
            foreach (BDEGameScreen screen in GalnoTroGame.ScreenManager.GetScreens())
                GalnoTroGame.ScreenManager.RemoveScreen(screen);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
