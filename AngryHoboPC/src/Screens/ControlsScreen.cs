/*
 * Full-screen controls help page. It draws a controller picture and a "Press B ..." prompt on
 * white, and closes when Space, B or Back is newly pressed. HandleInput only marks the state
 * Closed; the next Update does the actual removal through the screen manager. The font and picture
 * come from the shared content manager in LoadContent, which must run before Draw.
 */
using GardaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

    namespace AngryHoboPC.Screens
{
    public class ControlsScreen : BDEGameScreen
    {
        string fontName;

        /// <summary>
        /// Null until LoadContent has run.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        SpriteFont font;
        Texture2D xboxController;

        double OnTime = 2000;

        TimeSpan TransitionTime = TimeSpan.Zero;

        private enum SplashStates
        {
            Opening,
            Showing,
            Closing,
            Closed
        }

        Rectangle backgroundRec;

        /// <summary>
        /// Starts as Opening; HandleInput is the only code here that changes it.
        /// </summary>
        SplashStates state = SplashStates.Opening; 
        
        public ControlsScreen()
        {
            this.fontName = "GalnoTroFont";
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>(this.fontName);
            xboxController = GalnoTroGame.ContentManager.Load<Texture2D>("XboxControllerFull");
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            backgroundRec = new Rectangle(0,0,viewport.Width, viewport.Height);
        }

        string pressB = "Press B ...";

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stamps the game time of the first update; a zero value means it is not yet stamped.
            if (TransitionTime == TimeSpan.Zero)
            {
                TransitionTime = gameTime.TotalGameTime;
            }

            double show = gameTime.TotalGameTime.TotalMilliseconds;
            double time = TransitionTime.TotalMilliseconds;

            if (state == SplashStates.Closed)
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = ScreenManager.GraphicsDevice;

            SpriteBatch batch = ScreenManager.SpriteBatch;

            GalnoTroGame.GraphicsDeviceService.GraphicsDevice.Clear(Color.White);

            float scale = 0.75f;

            // Drawn at 75% size; for example, a 1000 by 600 texture becomes 750 by 450.
            int xboxControllerWidth = (int)(xboxController.Width * scale);
            int xboxControllerHeight = (int)(xboxController.Height * scale);


            Rectangle screenRec = device.Viewport.TitleSafeArea;


            // Centers the picture horizontally in the title-safe area and pins it to the top edge;
            // a 750-wide picture gets its left edge at Center.X - 375.
            Rectangle xboxRec = new Rectangle(screenRec.Center.X - xboxControllerWidth/2, screenRec.Top, xboxControllerWidth, xboxControllerHeight);

            Vector2 stringSize = font.MeasureString(pressB);
            // The prompt sits at the bottom-left of the safe area, raised by its own measured
            // height.
            Vector2 stringPos = new Vector2(screenRec.Left, screenRec.Bottom - stringSize.Y);

            batch.Begin();

            batch.Draw(xboxController, xboxRec, Color.White);
            batch.DrawString(font, pressB, stringPos, new Color(0,0,0,255));

            batch.End();
        }

        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            // The controlling player is reread from PressStartScreen on every call, so input
            // always comes from that player's devices.
            ControllingPlayer = PressStartScreen.ControllingPlayerIndex;

            GamePadState currentGamePadState = input.GetGamePadState((PlayerIndex)ControllingPlayer);
            KeyboardState currentKeyboardState = input.GetKeyboardState((PlayerIndex)ControllingPlayer);

            GamePadState previousGamePadState = input.GetPreviousGamePadState((PlayerIndex)ControllingPlayer);
            KeyboardState previousKeyboardState = input.GetPreviousKeyboardState((PlayerIndex)ControllingPlayer);


            // Each check needs the key or button up last frame and down now, so one already held
            // when the screen opens does not close it at once.
            if (currentKeyboardState.IsKeyDown(Keys.Space) && !previousKeyboardState.IsKeyDown(Keys.Space))
            {
                state = SplashStates.Closed;
            }


            if (currentGamePadState.IsButtonDown(Buttons.B) && !previousGamePadState.IsButtonDown(Buttons.B))
            {
                state = SplashStates.Closed;
            }
            if (currentGamePadState.IsButtonDown(Buttons.Back) && !previousGamePadState.IsButtonDown(Buttons.Back))
            {
                state = SplashStates.Closed;
            }
        }
    }
}
