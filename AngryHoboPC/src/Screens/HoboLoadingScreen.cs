/*
 * Shows the screen used while switching between game screens. Load exits every current screen and
 * pushes this one, passing the screens to load and an optional level to unload to the base. Update
 * starts a loading cue and stops it once Draw has seen no other screen left. When the base flags
 * loading as slow, Draw paints a full-screen background and cycles a three-step message.
 */
using AngryHoboPC.CommonClasses;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace AngryHoboPC.Screens
{
    public class HoboLoadingScreen : BDELoadingScreen
    {
        int messageCount = 0;
        Texture2D background;
        Rectangle backgroundRec;

        Cue loadingMusic;

        /// <summary>
        /// Protected, so instances come only from Load or subclasses; it fixes the base flag to
        /// true and the font name to HoboFont.
        /// </summary>
        protected HoboLoadingScreen(BDEScreenManager screenManager, BDELevel optionalLevelToUnload,
                                            BDEGameScreen[] screensToLoad)
            : base(screenManager, optionalLevelToUnload, true, "HoboFont", screensToLoad)
        {
        }

        public static void Load(BDEScreenManager screenManager, PlayerIndex? controllingPlayer, BDELevel optionalLevelToUnload, 
                                                        params BDEGameScreen[] screensToLoad)
        {
            // Every existing screen is asked to exit first, so Draw can later detect when they
            // have all gone.
            foreach (BDEGameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }
            HoboLoadingScreen loadingScreen = new HoboLoadingScreen(screenManager, optionalLevelToUnload,
                                                        screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            background = GalnoTroGame.ContentManager.Load<Texture2D>("HoboLoading");
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            backgroundRec = new Rectangle(0, 0, vp.Width, vp.Height);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Starts the cue only while the handle is null, relying on PlayCue to fill it through
            // the ref so later frames skip this.
            if (loadingMusic == null)
            {
                GalnoTroGame.AudioEngine.PlayCue("LoadingMusic", ref loadingMusic);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // otherScreensAreGone is set in Draw, so the cue stops with its authored ending on an
            // Update after that Draw.
            if (otherScreensAreGone && loadingMusic != null && loadingMusic.IsPlaying)
            {
                loadingMusic.Stop(AudioStopOptions.AsAuthored);
            }
            
        }

        public override void Draw(GameTime gameTime)
        {
            //if all other screens that would have drawn already quit this screen is the only one still Active
            if (this.ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

                // The timer advances in Draw by each frame's elapsed time; passing one second
                // resets it to zero and steps the message.
                messageTimer += gameTime.ElapsedGameTime.TotalSeconds;

                if ((messageTimer > 1))
                {
                    messageTimer = 0;
                    messageCount++;
                }
                // Wraps the counter so messages cycle 0, 1, 2, 0, roughly three seconds per full
                // cycle.
                if ((messageCount > 2))
                {
                    messageCount = 0;
                }
                string message = "";
                switch (messageCount)
                {
                    case 0:
                        message = "I";
                        break;
                    case 1:
                        message = "I Is";
                        break;
                    case 2:
                        message = "I Is LOADIN!!";
                        break;
                }

                Viewport vp = ScreenManager.GraphicsDevice.Viewport;
                Vector2 ScreenSize = new Vector2((float)vp.Width, (float)vp.Height);
                Vector2 MessageSize = font.MeasureString(message);
                // Because the text is drawn at scale 2, subtracting twice its height puts its
                // bottom edge at 90 percent of the height.
                Vector2 MessagePosition = new Vector2(ScreenSize.X * .1f, ScreenSize.Y *.9f - MessageSize.Y*2);

                // Only the message fades with the screen transition; the background is always
                // drawn at full white.
                Color transparentWhite = Color.White * TransitionAlpha;
                spriteBatch.Begin();

                spriteBatch.Draw(background, backgroundRec, Color.White);


                spriteBatch.DrawString(font, message, MessagePosition, transparentWhite, 0, new Vector2(0, 0)
                       , new Vector2(2, 2), SpriteEffects.None, 0);


                spriteBatch.End();
            }
        }
        
    }       
}
