using GardaVo;
using Microsoft.Xna.Framework.GamerServices;
using AngryHoboPC.Screens;
using AngryHoboPC.CommonClasses;

namespace AngryHoboPC
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (GalnoTroGame game = new GalnoTroGame(40))
            {
                GalnoTroGame.Game = game;
                GalnoTroGame.ShowBoundingBoxes = false;
                // This function initiates the 2D sound and 3D sound classes in your game
                GalnoTroGame.AudioEngine.Initialize("Content\\Sound\\HoboSound", "Content\\Sound\\HoboSounds", "Content\\Sound\\HoboWaves");
                
                GalnoTroGame.Game.Components.Add(new GamerServicesComponent(GalnoTroGame.Game));
                
                //this is how you would add a new screen to the game (in this case it would be at the start)
                GalnoTroGame.ScreenManager.AddScreen(new GalnoTroGames(), null);

                //this runs the game
                game.Run();
            }
        }
    }
#endif
}
