/*
 * Shows a timed text splash that fades in over two seconds, holds until four, fades out by five,
 * then removes itself and opens MainMenu. Update measures milliseconds from the first frame it
 * sees, walks the private state enum forward and sets Alpha, which Draw uses to tint three lines
 * of text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GardaVo;

namespace AngryHoboPC.Screens
{
    class BuyGameScreen : BDEGameScreen
    {
        private string fontName;
        private SpriteFont font;
        public SpriteFont Font { get { return font; } }
        
        private float Alpha;

        private enum SplashStates
        {
            Opening,
            Showing,
            Closing,
            Closed
        }

        /// <summary>
        /// Cumulative milliseconds since the first Update, not durations: fade-in ends at OnTime,
        /// full display at OffTime, fade-out at CloseTime.
        /// </summary>
        private double OnTime = 2000;
        private double OffTime = 4000;
        private double CloseTime = 5000;
        private TimeSpan TransitionTime = TimeSpan.Zero;

        private SplashStates state;

        public BuyGameScreen()
            : base()
        {
            fontName = "GalnoTroFont";
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);

            Viewport view = ScreenManager.GraphicsDevice.Viewport;

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Zero means not yet started, so the first Update stores the current total game time
            // as the splash start.
            if (TransitionTime == TimeSpan.Zero)
            {
                TransitionTime = gameTime.TotalGameTime;
            }
            double elapsed = gameTime.TotalGameTime.TotalMilliseconds - TransitionTime.TotalMilliseconds;

            // These are sequential ifs, so one late frame can pass several states at once; elapsed
            // 5200 goes Opening, Showing, Closing and Closed in a single call.
            if ((state == SplashStates.Opening) && (elapsed > OnTime))
            {
                state = SplashStates.Showing;
            }
            if ((state == SplashStates.Showing) && (elapsed > OffTime))
            {
                state = SplashStates.Closing;
            }
            if ((state == SplashStates.Closing) && (elapsed > CloseTime))
            {
                state = SplashStates.Closed;
            }
            if (state == SplashStates.Closed)
            {
                ScreenManager.RemoveScreen(this);
                GalnoTroGame.ScreenManager.AddScreen(new MainMenu(), null);
            }
            if (state == SplashStates.Opening)
            {
                Alpha = (float)(elapsed / OnTime);
            }

            if (state == SplashStates.Showing)
            {
                Alpha = 1.0f;
            }

            if (state == SplashStates.Closing)
            {
                // Linear fade over the last second: at elapsed 4500, Alpha = 1 - 500/1000 = 0.5.
                Alpha = 1.0f - (float)((elapsed - OffTime) / (CloseTime - OffTime));
            }
        }

        public override void Draw(GameTime gameTime)
        {

            SpriteBatch sp = ScreenManager.SpriteBatch;

            GalnoTroGame.GraphicsDeviceService.GraphicsDevice.Clear(Color.Black);

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            // Holds the full viewport size; the positions below halve it to reach the center.
            Vector2 ScreenCenter = new Vector2((float)vp.Width, (float)vp.Height);
            Vector2 CrazySize = font.MeasureString("Crazy Hobo");
            Vector2 CrazyPos = new Vector2(ScreenCenter.X / 2 - CrazySize.X, (ScreenCenter.Y / 2 - CrazySize.Y * 2));

            Vector2 BuySize = font.MeasureString("Buy the FULL verion today!");
            // The buy line is drawn at scale 2, so subtracting its unscaled width once centers it:
            // a 300-wide string on a 1280 viewport starts at 340 and ends at 940.
            Vector2 BuyPos = new Vector2(ScreenCenter.X / 2 - BuySize.X, ((ScreenCenter.Y / 2) - BuySize.Y));

            Vector2 MenuSize = font.MeasureString("From the Main Menu");
            // Multiplying by -1 places this line one text height below the vertical center.
            Vector2 MenuPos = new Vector2(ScreenCenter.X / 2 - MenuSize.X / 2, (ScreenCenter.Y / 2) - MenuSize.Y * -1);

            Color color = new Color(255, 255, 255, 255);
            color *= Alpha;

            sp.Begin();
            sp.DrawString(font, "Crazy Hobo", CrazyPos, color);
            sp.DrawString(font, "Buy the FULL verion today!", BuyPos, color, 0, new Vector2(0, 0)
                , new Vector2(2, 2), SpriteEffects.None, 0);
            sp.DrawString(font, "From the Main Menu", MenuPos, color);
            sp.End();
        }
    }
}
