/*
 * Shows the title background with a centered Press Start prompt and waits for any of four players
 * to press Start, A or Space. HandleInput records which player index pressed and sets exiting.
 * Update then plays a cue, removes this screen and opens MainMenu for that player. The recorded
 * index is static, so later screens such as the credits read it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GardaVo;
using Microsoft.Xna.Framework.Audio;
using AngryHoboPC.CommonClasses;

namespace AngryHoboPC.Screens
{
    class PressStartScreen : BDEGameScreen
    {
        private string fontName = "HoboFont";

        private string pressStart = "Press Start";
        private Texture2D background;
        private SpriteFont font;
        private Rectangle backgroundRec;

        /// <summary>
        /// Nullable and stays null until a press is seen; later screens use it to choose whose
        /// input to follow.
        /// </summary>
        public static PlayerIndex? ControllingPlayerIndex;
        bool exiting = false;

        public static Cue startMusic;

        public PressStartScreen()
            : base()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);
            background = GalnoTroGame.ContentManager.Load<Texture2D>("HoboMenu");

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            backgroundRec = new Rectangle(0, 0, vp.Width, vp.Height);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice gd = ScreenManager.GraphicsDevice;
            SpriteBatch sp = ScreenManager.SpriteBatch;

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            Vector2 ScreenSize = new Vector2((float)vp.Width, (float)vp.Height);
            
            sp.Begin();

            sp.Draw(background, backgroundRec, Color.White);

            Vector2 startSize = font.MeasureString(pressStart);
            // Centered horizontally at 70 percent of the screen height.
            Vector2 startPosition = new Vector2(ScreenSize.X / 2 - startSize.X / 2, ScreenSize.Y *.7f);            
            sp.DrawString(font, pressStart, startPosition, Color.White);

            sp.End();

            base.Draw(gameTime);
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Acts only once HandleInput has set exiting; the cue name comes from SoundList.
            if(exiting)
            {
                GalnoTroGame.AudioEngine.PlayCue(SoundList.Pause, ref startMusic);
                ScreenManager.RemoveScreen(this);
                GalnoTroGame.ScreenManager.AddScreen(new MainMenu(), ControllingPlayerIndex);
            }
            
        }

        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            
            // Polls the pads directly instead of through the input state, with no previous-frame
            // comparison, so a button already held counts at once.
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                GamePadState padState = GamePad.GetState(index);
                GamePadButtons gamePadButtons = padState.Buttons;

                // A pad press records the first matching index and stops the loop.
                if (gamePadButtons.Start == ButtonState.Pressed || GamePad.GetState(index).Buttons.A == ButtonState.Pressed)
                {
                    ControllingPlayerIndex = index;
                    exiting = true;
                    break;
                }
                // This branch has no break, so a later index whose check also passes overwrites
                // the recorded player.
                if (Keyboard.GetState(index).IsKeyDown(Keys.Space))
                {
                    ControllingPlayerIndex = index;
                    exiting = true;
                }
            }
        }        
    }        
}
