/*
 * Shows a three-line game over message on black that fades in over two seconds, holds, fades out,
 * and then hands control to a new main menu. Update measures elapsed milliseconds from its first
 * call and walks a four-state machine. It starts the GameOver cue when the fade-in ends, then
 * derives Alpha from the current state. Draw scales white text by that Alpha, so before the first
 * Update the text is drawn fully transparent.
 */
using AngryHoboPC.CommonClasses;
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;

namespace AngryHoboPC.Screens
{
    /// <summary>
    /// Fades in a game over message, plays the game over music and then
    /// returns to the main menu.
    /// </summary>
    class GameOverScreen : BDEGameScreen
    {
        #region Fields

        string message1 = "Crazy Hobo";
        string message2 = "has been defeated";
        string message3 = "GAME OVER";


        string fontName;
        SpriteFont font;

        float Alpha;
        /// <summary>
        /// Game time of the first Update. Zero doubles as the not-yet-set marker, so a first Update
        /// at time zero is recaptured on the next call.
        /// </summary>
        TimeSpan TransitionTime = TimeSpan.Zero;

        /// <summary>
        /// Milliseconds after the start at which the fade-in ends, the fade-out begins and the
        /// screen closes.
        /// </summary>
        double OnTime = 2000;
        double OffTime = 4000;
        double CloseTime = 5000;

        SplashStates state;

        public static Cue gameOverMusic;

        private enum SplashStates
        {
            Opening,
            Showing,
            Closing,
            Closed,
        }

        #endregion

        public SpriteFont Font
        {
            get { return font; }
        }

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameOverScreen()
        {
            this.fontName = "GalnoTroFont";
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5f);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {

            font = GalnoTroGame.ContentManager.Load<SpriteFont>(this.fontName);

            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;


        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the scene and the fade of the message.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {

            if (TransitionTime == TimeSpan.Zero)
            {
                TransitionTime = gameTime.TotalGameTime;
            }

            double PassedTime = gameTime.TotalGameTime.TotalMilliseconds - TransitionTime.TotalMilliseconds;



            // The state checks run in sequence within one call, so a large time jump can advance
            // several states in a single Update.
            if (state == SplashStates.Opening)
            {
                if (PassedTime > OnTime)
                {
                    state = SplashStates.Showing;
                    GalnoTroGame.AudioEngine.PlayCue("GameOver", ref gameOverMusic);


                }
            }

            if (state == SplashStates.Showing)
            {
                if (PassedTime > OffTime)
                {
                    state = SplashStates.Closing;
                }
            }


            if (state == SplashStates.Closing)
            {

                if (PassedTime > CloseTime)
                {
                    state = SplashStates.Closed;
                }
            }


            if (state == SplashStates.Closed)
            {

                // Removes this screen and pushes a newly built MainMenu onto the shared screen
                // manager.
                this.ScreenManager.RemoveScreen(this);
                GalnoTroGame.ScreenManager.AddScreen(new MainMenu(), null);
            }


            if (state == SplashStates.Opening)
            {
                // Linear ramp; for example, 1000 ms in gives 1000 / 2000 = 0.5.
                Alpha = (float)(PassedTime / OnTime);
            }

            if (state == SplashStates.Showing)
            {
                Alpha = 1.0f;
            }

            if (state == SplashStates.Closing)
            {
                // Linear fade over the 1000 ms between OffTime and CloseTime; for example, 4500 ms
                // gives 1 - 500 / 1000 = 0.5.
                Alpha = 1.0f - (float)((PassedTime - OffTime) / (CloseTime - OffTime));
            }

        }

        /// <summary>
        /// Draws the scene.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch batch = ScreenManager.SpriteBatch;
            GalnoTroGame.GraphicsDeviceService.GraphicsDevice.Clear(Color.Black);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 mySize = new Vector2(viewport.Width, viewport.Height);

            Vector2 TextSize = font.MeasureString(message1);

            // The first line ends at the horizontal centre and sits two line heights above the
            // vertical centre.
            Vector2 FontPos = new Vector2((mySize.X / 2) - TextSize.X, (mySize.Y / 2) - (TextSize.Y * 2));

            Vector2 TextSize1 = font.MeasureString(message2);

            // The second line is drawn at scale 2 from a zero origin, so starting it one unscaled
            // width left of centre centres its doubled width.
            Vector2 FontPos1 = new Vector2((mySize.X / 2) - TextSize1.X, (mySize.Y / 2) - (TextSize1.Y));

            Vector2 TextSize2 = font.MeasureString(message3);
            // Centred horizontally; subtracting a negative height places it one line height below
            // the vertical centre.
            Vector2 FontPos2 = new Vector2((mySize.X / 2) - (TextSize2.X / 2), (mySize.Y / 2) - (TextSize2.Y * -1));


            Color myColor = new Color(255, 255, 255, 255);



            // Multiplying scales all four channels, fading the white text toward transparent.
            myColor *= Alpha;

            batch.Begin();
            batch.DrawString(font, message1, FontPos, myColor);
            batch.DrawString(font, message2, FontPos1, myColor, 0, new Vector2(0, 0), new Vector2(2, 2), SpriteEffects.None, 0);
            batch.DrawString(font, message3, FontPos2, myColor);



            batch.End();




        }


        #endregion
    }
}
