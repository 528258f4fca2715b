/*
 * Runs the opening splash, in which three lines of text fade in over two seconds, hold until four
 * and fade out by five. The screen then replaces itself with PressStartScreen. Update times
 * everything from the first frame it sees, advances the private state enum and sets Alpha for
 * Draw. The opening music cue starts exactly when the fade-in ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GardaVo;
using Microsoft.Xna.Framework.Audio;

namespace AngryHoboPC.Screens
{
    public class GalnoTroGames : BDEGameScreen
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

        private double OnTime = 2000;
        private double OffTime = 4000;
        private double CloseTime = 5000;
        private TimeSpan TransitionTime = TimeSpan.Zero;

        private SplashStates state;
        /// <summary>
        /// Static handle passed by ref to PlayCue when Showing begins, so it stays reachable after
        /// this screen is removed.
        /// </summary>
        public static Cue openingMusic;

        public GalnoTroGames()
            : base()
        {
            state = SplashStates.Opening;
            fontName = "GalnoTroFont";
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);

            Viewport view = ScreenManager.GraphicsDevice.Viewport;

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // TimeSpan.Zero means the start is not recorded yet; the first Update stores the
            // current total game time.
            if (TransitionTime == TimeSpan.Zero)
            {
                TransitionTime = gameTime.TotalGameTime;
            }
            double elapsed = gameTime.TotalGameTime.TotalMilliseconds - TransitionTime.TotalMilliseconds;

            // Milliseconds from the start: 0 to 2000 fade in, to 4000 full, to 5000 fade out, then
            // closed. The ifs run in sequence, so one late frame can cross several boundaries and
            // remove the screen in the same call.
            if ((state == SplashStates.Opening) && (elapsed > OnTime))
            {
                state = SplashStates.Showing;
                GalnoTroGame.AudioEngine.PlayCue("OpeningMusic", ref openingMusic);
            }
            if ((state == SplashStates.Showing) && (elapsed > OffTime))
            {
                state = SplashStates.Closing;
            }
            if ((state == SplashStates.Closing) && (elapsed > CloseTime))
            {
                state = SplashStates.Closed;
            }
            // Hands over to PressStartScreen with no controlling player, since none has been
            // chosen yet.
            if (state == SplashStates.Closed)
            {
                ScreenManager.RemoveScreen(this);
                GalnoTroGame.ScreenManager.AddScreen(new PressStartScreen(), null);
            }
            if (state == SplashStates.Opening)
            {
                // Fade-in ramp: at elapsed 500, Alpha = 500/2000 = 0.25.
                Alpha = (float)(elapsed / OnTime);
            }

            if (state == SplashStates.Showing)
            {
                Alpha = 1.0f;
            }

            if (state == SplashStates.Closing)
            {
                Alpha = 1.0f - (float)((elapsed - OffTime) / (CloseTime - OffTime));
            }
        }

        public override void Draw(GameTime gameTime)
        {

            SpriteBatch sp = ScreenManager.SpriteBatch;

            GalnoTroGame.GraphicsDeviceService.GraphicsDevice.Clear(Color.Black);

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            Vector2 ScreenSize = new Vector2((float)vp.Width, (float)vp.Height);
            Vector2 AngrySize = font.MeasureString("A");
            // Subtracting the full width puts the right edge of this scale-1 letter at the
            // horizontal center, two text heights above the middle.
            Vector2 AngryPos = new Vector2(ScreenSize.X / 2 - AngrySize.X, (ScreenSize.Y / 2 - AngrySize.Y * 2));
                        
            Vector2 GalnoTroGamesSize = font.MeasureString("GalnoTro Games");
            // Drawn at scale 2, so subtracting one unscaled width centers it.
            Vector2 GalnoTroGamesPos = new Vector2(ScreenSize.X / 2 - GalnoTroGamesSize.X, ((ScreenSize.Y / 2) - GalnoTroGamesSize.Y));

            Vector2 ProductionSize = font.MeasureString("Production");
            Vector2 ProductionPos = new Vector2(ScreenSize.X / 2 - ProductionSize.X / 2, (ScreenSize.Y / 2) - ProductionSize.Y * -1);

            Color color = new Color(255, 255, 255, 255);
            color *= Alpha;

            sp.Begin();
            sp.DrawString(font, "A", AngryPos, color);
            sp.DrawString(font, "GalnoTro Games", GalnoTroGamesPos, color, 0, new Vector2(0, 0)
                , new Vector2(2, 2), SpriteEffects.None, 0);
            sp.DrawString(font, "Production", ProductionPos, color);
            sp.End();
        }
    }
}
