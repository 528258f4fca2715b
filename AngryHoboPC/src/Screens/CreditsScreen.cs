/*
 * Displays the credits as one screen of scaled text over black while a music cue plays. The first
 * Update moves the default Opening state to Showing and starts the cue. HandleInput sets Closed on
 * a fresh press, after which Update stops the cue and removes the screen. Alpha stays at 1, so
 * nothing fades here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GardaVo;
using AngryHoboPC.CommonClasses;

namespace AngryHoboPC.Screens
{
    class CreditsScreen : BDEGameScreen
    {
        private string fontName;
        private SpriteFont font;
        public SpriteFont Font { get { return font; } }

        private float Alpha = 1.0f;

        private enum SplashStates
        {
            Opening,
            Showing,
            Closing,
            Closed
        }

        const string crazyHobo = "Crazy Hobo";
        const string galnoTroGames = "A GalnoTro Games Production";

        const string engineDeveloper = "Dana Holt";
        const string engineDeveloperRoles = "Engine, 2d Art, Music";
        
        const string gameplayDeveloper = "Lee Marsh";
        const string gameplayDeveloperRoles = "Gameplay, 3d Modeling";

        const string pressB = "Press B ...";

        private SplashStates state;
        /// <summary>
        /// Static, so the handle outlives the screen; the Closed branch calls Stop on it, relying
        /// on PlayCue having filled this ref when the screen opened.
        /// </summary>
        public static Cue creditsMusic;

        public CreditsScreen()
            : base()
        {            
            fontName = "GalnoTroFont";
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);

            Viewport view = ScreenManager.GraphicsDevice.Viewport;

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The state field starts at the enum's first member, Opening, so this branch runs
            // once, on the first Update.
            if (state == SplashStates.Opening)
            {
                state = SplashStates.Showing;
                GalnoTroGame.AudioEngine.PlayCue(SoundList.LevelMusic, ref creditsMusic);
            }
            if (state == SplashStates.Closed)
            {
                // Stops the music at once instead of letting its authored ending play.
                creditsMusic.Stop(AudioStopOptions.Immediate);
                ScreenManager.RemoveScreen(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {

            SpriteBatch sp = ScreenManager.SpriteBatch;

            GalnoTroGame.GraphicsDeviceService.GraphicsDevice.Clear(Color.Black);

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;            
            Vector2 ScreenSize = new Vector2((float)vp.Width, (float)vp.Height);
            Vector2 CrazyHoboSize = font.MeasureString(crazyHobo);
            // The title is drawn at scale 3, so subtracting one and a half unscaled widths centers
            // it: a 200-wide title on a 1280 viewport starts at 340 and spans 600 pixels to 940.
            Vector2 CrazyHoboPos = new Vector2(ScreenSize.X / 2 - 3*CrazyHoboSize.X / 2, ((ScreenSize.Y / 4) - (CrazyHoboSize.Y * 2)));

            Vector2 GalnoTroGamesSize = font.MeasureString(galnoTroGames);
            // Drawn at scale 2, so subtracting one unscaled width centers it horizontally.
            Vector2 GalnoTroGamesPos = new Vector2(ScreenSize.X / 2 - GalnoTroGamesSize.X, ((ScreenSize.Y / 3) - GalnoTroGamesSize.Y / 2));

            Vector2 EngineDeveloperSize = font.MeasureString(engineDeveloper);
            // Names and roles form two columns around the quarter and three-quarter marks; each
            // name sits one text height below the middle and is shifted left by two thirds of its
            // unscaled width.
            Vector2 EngineDeveloperPos = new Vector2(ScreenSize.X / 4 - 2*EngineDeveloperSize.X / 3, (ScreenSize.Y / 2) - EngineDeveloperSize.Y * -1);

            Vector2 EngineDeveloperRolesSize = font.MeasureString(engineDeveloperRoles);
            // Roles are drawn at scale 1, centered on their column and three text heights below
            // the middle.
            Vector2 EngineDeveloperRolesPos = new Vector2(ScreenSize.X / 4 - EngineDeveloperRolesSize.X / 2, (ScreenSize.Y / 2) - EngineDeveloperRolesSize.Y*-3);

            Vector2 GameplayDeveloperSize = font.MeasureString(gameplayDeveloper);
            Vector2 GameplayDeveloperPos = new Vector2(3 * ScreenSize.X / 4 - 2*GameplayDeveloperSize.X / 3, (ScreenSize.Y / 2) - GameplayDeveloperSize.Y * -1);

            Vector2 GameplayDeveloperRolesSize = font.MeasureString(gameplayDeveloperRoles);
            Vector2 GameplayDeveloperRolesPos = new Vector2(3 * ScreenSize.X / 4 - GameplayDeveloperRolesSize.X / 2, (ScreenSize.Y / 2) - GameplayDeveloperRolesSize.Y * -3);

            Vector2 PressBSize = font.MeasureString(pressB);
            // Placed at a fifth of the width and three text heights below the four-fifths line.
            Vector2 PressBPos = new Vector2(ScreenSize.X / 5, (ScreenSize.Y*4 / 5) - PressBSize.Y * -3);

            Color color = new Color(255, 255, 255, 255);
            color *= Alpha;

            sp.Begin();

            sp.DrawString(font, crazyHobo, CrazyHoboPos, color, 0, new Vector2(0, 0)
               , new Vector2(3, 3), SpriteEffects.None, 0);
            sp.DrawString(font, galnoTroGames, GalnoTroGamesPos, color, 0, new Vector2(0, 0)
               , new Vector2(2, 2), SpriteEffects.None, 0);

            sp.DrawString(font, engineDeveloper, EngineDeveloperPos, color, 0, new Vector2(0, 0)
                , new Vector2(2, 2), SpriteEffects.None, 0);

            sp.DrawString(font, gameplayDeveloper, GameplayDeveloperPos, color, 0, new Vector2(0, 0)
                , new Vector2(2, 2), SpriteEffects.None, 0);

            sp.DrawString(font, engineDeveloperRoles, EngineDeveloperRolesPos, color);
            sp.DrawString(font, gameplayDeveloperRoles, GameplayDeveloperRolesPos, color);
            sp.DrawString(font, pressB, PressBPos, color);
            sp.End();
        }

        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            // Reads the player recorded by PressStartScreen, so that screen must have set
            // ControllingPlayerIndex before input is handled here.
            ControllingPlayer = PressStartScreen.ControllingPlayerIndex;
            GamePadState currState = input.GetGamePadState((PlayerIndex)ControllingPlayer);
            KeyboardState currKeyboard = input.GetKeyboardState((PlayerIndex)ControllingPlayer);
            GamePadState prevState = input.GetPreviousGamePadState((PlayerIndex)ControllingPlayer);
            KeyboardState prevKeyboard = input.GetPreviousKeyboardState((PlayerIndex)ControllingPlayer);

            // Comparing with the previous frame makes each key or button act once per press rather
            // than on every held frame; Space, B and Back all close the screen.
            if (currKeyboard.IsKeyDown(Keys.Space) && !prevKeyboard.IsKeyDown(Keys.Space))
            {
                state = SplashStates.Closed;
            }

            if (currState.IsButtonDown(Buttons.B) && !prevState.IsButtonDown(Buttons.B))
            {
                state = SplashStates.Closed;
            }
            if (currState.IsButtonDown(Buttons.Back) && !prevState.IsButtonDown(Buttons.Back))
            {
                state = SplashStates.Closed;
            }
        }
    }
}
