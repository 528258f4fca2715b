#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Waits for the other screens to leave, unloads the old level, then adds the new screens.
    /// Subclasses draw the screen; Draw is where the screens' departure is noticed.
    /// </summary>
    public class BDELoadingScreen : BDEGameScreen
    {
        protected bool otherScreensAreGone;
        protected bool loadingIsSlow;
        protected double messageTimer;
        protected SpriteFont font;

        private readonly string fontName;
        private BDELevel levelToUnload;
        private readonly BDEGameScreen[] screensToLoad;

        protected BDELoadingScreen(BDEScreenManager screenManager, BDELevel optionalLevelToUnload, bool loadingIsSlow,
            string fontName, BDEGameScreen[] screensToLoad)
        {
            levelToUnload = optionalLevelToUnload;
            this.loadingIsSlow = loadingIsSlow;
            this.fontName = fontName;
            this.screensToLoad = screensToLoad;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                if (levelToUnload != null)
                {
                    levelToUnload.UnloadContent();
                    levelToUnload = null;
                }

                foreach (BDEGameScreen screen in screensToLoad)
                {
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                }

                // Loading took long; don't let the game try to catch up on the lost time.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Once this screen is active and alone, every screen that was leaving has gone.
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
                otherScreensAreGone = true;
        }
    }
}
