/*
 * Shows a full-screen notice for a newly received weapon or ability. The message and the item's
 * icon fade in for 2 s, stay for 2 s and fade out until 5 s, after which the screen removes
 * itself. The constructor records whether ID refers to an Items or an Abilities value, LoadContent
 * turns that pair into an icon texture, Update advances the timed states and computes Alpha, and
 * Draw uses Alpha for the text. An ID below zero, or one with no matching icon, gives only a black
 * screen until the timer closes it.
 */
using System;
using Microsoft.Xna.Framework;
using GardaVo;
using AngryHoboPC.CommonClasses;
using Microsoft.Xna.Framework.Graphics;

namespace AngryHoboPC.Screens
{
    class NewItemScreen : BDEGameScreen
    {
        private const string newWeapon = "You have received a new weapon!";
        private const string newAbility = "You have received a new ability!";
        private string fontName;
        private Texture2D ItemTexture;
        private SpriteFont font;
        public SpriteFont Font { get { return font; } }
        private bool isWeapon;
        private float Alpha;
        private enum SplashStates
        {
            Opening,
            Showing,
            Closing,
            Closed
        }
        private SplashStates state;
        //A double value to store the time the item screen appears
        private double OnTime = 2000;
        //A double value t store the time the item screen disappears
        private double OffTime = 4000;
        //A double value to store the time to close once screen is removed
        private double CloseTime = 5000;
        private int ID = -1;
        private TimeSpan TransitionTime = TimeSpan.Zero;


        /// <summary>
        /// TransitionOnTime is set for the screen manager, while the fade itself is driven by the
        /// millisecond thresholds above.
        /// </summary>
        public NewItemScreen(bool isWeapon, int ID)
            : base()
        {

            fontName = "GalnoTroFont";
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.isWeapon = isWeapon;
            this.ID = ID;
        }

        /// <summary>
        /// Load game content and sets variables which define display times
        /// </summary>
        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);
            
            
            // isWeapon decides whether ID is matched against Items or Abilities; an unmatched id
            // leaves ItemTexture null, and Draw then shows neither text nor icon.
            if (isWeapon)
            {
                switch (ID)
                {
                    case (int)Items.Shotgun:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("ShotgunIcon");
                        break;
                    case (int)Items.Pistol:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("PistolIcon");
                        break;
                    case (int)Items.MachineGun:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("TommyGunIcon");
                        break;
                    case (int)Items.Flamethrower:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("FlameIcon");
                        break;
                    default:
                        ItemTexture = null;
                        break;
                }
            }
            else
            {
                switch (ID)
                {
                    case (int)Abilities.Breath:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("BreathIcon");
                        break;
                    case (int)Abilities.Gas:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("GasIcon");
                        break;
                    case (int)Abilities.Stank:
                        ItemTexture = GalnoTroGame.ContentManager.Load<Texture2D>("StankIcon");
                        break;
                    default:
                        ItemTexture = null;
                        break;
                }
            }
           
        }

        /// <summary>
        /// Allows for the transition between the different states of the splashscreen
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Timing starts at the first Update rather than at construction, so any delay before
            // the screen is first updated does not shorten the display.
            if (TransitionTime == TimeSpan.Zero)
                TransitionTime = gameTime.TotalGameTime;

            double Time = gameTime.TotalGameTime.TotalMilliseconds - TransitionTime.TotalMilliseconds;

            // The checks run in sequence, so one large time step can pass through several states
            // in a single call. Once Closed, RemoveScreen is called on every Update that still
            // reaches this screen.
            if (state == SplashStates.Opening && Time > OnTime)
            {
                state = SplashStates.Showing;
            }
            if (state == SplashStates.Showing && Time > OffTime)
            {
                state = SplashStates.Closing;
            }
            if (state == SplashStates.Closing && Time > CloseTime)
            {
                state = SplashStates.Closed;
            }
            if (state == SplashStates.Closed)
                ScreenManager.RemoveScreen(this);

            // Alpha ramps from 0 to 1 over 0–2000 ms and from 1 to 0 over 4000–5000 ms. For
            // example, Time 1000 gives 0.5, and Time 4500 gives 1 - 500/1000 = 0.5.
            if (state == SplashStates.Opening)
                Alpha = (float)(Time / OnTime);
            if (state == SplashStates.Showing)
                Alpha = 1.0f;
            if (state == SplashStates.Closing)
                Alpha = 1.0f - (float)((Time - OffTime) / (CloseTime - OffTime));
        }

        /// <summary>
        /// Displays the message and image for the new items screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Clearing to black every frame hides whatever screens lie beneath.
            GalnoTroGame.GraphicsDeviceService.GraphicsDevice.Clear(Color.Black);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            Vector2 ViewportSize = new Vector2(viewport.Width, viewport.Height);
            
            //This is done if there is no item and therefore will not display message
            if (ID < 0)
            {
                return;
            }

            Vector2 MessageSize;
            if (isWeapon)
                MessageSize = font.MeasureString(newWeapon);
            else
                MessageSize = font.MeasureString(newAbility);

            // The message is placed to end at the viewport centre; for example, a 400×30 string on
            // a 1280×720 viewport starts at (240, 330).
            Vector2 MessagePosition = new Vector2(ViewportSize.X / 2 - MessageSize.X, ViewportSize.Y / 2 - MessageSize.Y);

            Color normalColor = new Color(255, 255, 255, 255);
            // The multiplication scales all four channels, so the white text fades toward
            // transparent as Alpha falls.
            normalColor *= Alpha;
            
            spriteBatch.Begin();
            
            //Ensures that there is an graphic for the item
            if (ItemTexture != null)
            {
                if (isWeapon)
                    spriteBatch.DrawString(font, newWeapon, MessagePosition, normalColor);
                else
                    spriteBatch.DrawString(font, newAbility, MessagePosition, normalColor);
                
                //Ensures the item graphic produced is in the middle of the screen
                Rectangle DestRect;
                // The icon is drawn at half size and offset by half its full width. For example, a
                // 256×256 icon on 1280×720 lands at (512, 360) with size 128×128, and because it
                // is drawn with Color.White it does not fade with the text.
                DestRect = new Rectangle(graphics.Viewport.Width / 2 - (ItemTexture.Width / 2), 
                    (int)(0.5 * (graphics.Viewport.Height)),
                    ItemTexture.Width / 2,
                    ItemTexture.Height / 2);

                spriteBatch.Draw(ItemTexture, DestRect, Color.White);
            }
            spriteBatch.End();
        }
    }
}
