using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;
using AngryHoboPC.PlayerClasses;
using Microsoft.Xna.Framework.Audio;

namespace AngryHoboPC.Screens
{
    class PauseScreen : BDEMenuScreen
    {
        //String for the pause message. 
        const string paused = "PAUSED";
        /// <summary>
        /// Shown above the menu only when the screen is built with ShowReconnectMessage set to
        /// true.
        /// </summary>
        const string reconnect = "RE-CONNECT CONTROLLER";
        const string resume = "Resume Game";
        const string endGame = "End Game";
        const string controls = "View Controls";

        bool showReconnect = false;

        //Actual cue for the music 
        public static Cue pauseMusic;
        bool exiting = false;
        private TimeSpan TransitionTime = TimeSpan.Zero;
        Player player;
        /// <summary>
        /// Chains to the main constructor first, so the menu is built before the reconnect flag is
        /// set.
        /// </summary>
        public PauseScreen(Player player, bool ShowReconnectMessage)
            : this(player)
        {
            showReconnect = ShowReconnectMessage;
        }
        /// <summary>
        /// Constructor for base screen, sets the transition on time etc. 
        /// </summary>
        public PauseScreen(Player player)
            : base("HoboFont", "Crazy Hobo")
        {

            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.player = player;
            //Place the menu items on screen. 
            BDEMenuEntry resumeGameMenuEntry = new BDEMenuEntry("HoboFont", resume);
            BDEMenuEntry endGameEntry = new BDEMenuEntry("HoboFont", endGame);
            BDEMenuEntry controlsEntry = new BDEMenuEntry("HoboFont", controls);

            //Register for the selected events 
            resumeGameMenuEntry.Selected += ResumeGameMenuEntrySelected;
            endGameEntry.Selected += EndGameMenuEntrySelected;
            controlsEntry.Selected += ControlsMenuEntrySelected;


            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(endGameEntry);
            MenuEntries.Add(controlsEntry);
        }

        public override void LoadContent()
        {
          
            base.LoadContent();
        }

        /// <summary>
        /// Event handler for when the Resume Game menu entry is selected.
        /// </summary>
        void ResumeGameMenuEntrySelected(object sender, BDEPlayerIndexEventArgs e)
        {
           //Kill the Pause screen once the player wishes to continue on. 
            exiting = true;
          
            
        }
        void EndGameMenuEntrySelected(object sender, BDEPlayerIndexEventArgs e)
        {
            //Kill the Pause screen once the player wishes to continue on. 
            player.forceGameOver = true;
            exiting = true;
        }
        void ControlsMenuEntrySelected(object sender, BDEPlayerIndexEventArgs e)
        {
            // Stacks the controls screen on top of this one; the pause screen stays open beneath
            // it.
            GalnoTroGame.ScreenManager.AddScreen(new ControlsScreen(), null);
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Exit work runs after base.Update, in this order: play the cue, remove the screen,
            // then restart audio.
            if (exiting)
            {

                GalnoTroGame.AudioEngine.PlayCue("Pause", ref pauseMusic);
                ScreenManager.RemoveScreen(this);
                GalnoTroGame.AudioEngine.RestartAudio();
            }
            

        }

        public override void Draw(GameTime gameTime)
        {


            SpriteBatch batch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = Font.MeasureString(paused);
            // Subtracts the full text width, not half, so the text ends at the centre line rather
            // than being centred on it.
            Vector2 textPosition = new Vector2((viewportSize.X / 2) - textSize.X,
                (viewportSize.Y /2 ) - (textSize.Y*2));
                
            batch.Begin();
            batch.DrawString(Font, paused, textPosition, Color.Black);
            if (showReconnect)
            {
                Vector2 textSize2 = Font.MeasureString(reconnect);
                // Reuses the width of the PAUSED text for the x offset, so both lines start at the
                // same x.
                Vector2 textPosition2 = new Vector2((viewportSize.X / 2) - textSize.X,
                (viewportSize.Y / 2) - (textSize2.Y * 3));
                batch.DrawString(Font, reconnect, textPosition2, Color.Black);
                
            }

            batch.End();
            base.Draw(gameTime);

        }


        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            ControllingPlayer = PressStartScreen.ControllingPlayerIndex;

            base.HandleInput(input, gameTime); 

        }
        /// <summary>
        /// Update the menu entries which were initialized in the base constructor
        /// </summary>
        protected override void UpdateMenuEntryLocations()
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Entries are centred on a point 85% of the way across the screen. An entry 200 wide
            // on an 800-wide viewport starts at 680 - 100 = 580.
            float centerX = (float)viewport.Width * 0.85f;

            // Start at 60% of the screen height; each X value is generated per entry.
            Vector2 position = new Vector2(0f, viewport.Height * .6f);

            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Each entry starts where the previous one's height ends, so the first entry in
                // the list is drawn highest.
                BDEMenuEntry menuEntry = menuEntries[i];
                // each entry is to be centered horizontally
                position.X = centerX -
                    menuEntry.GetWidth(this) / 2;

                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);
            }


        }

    }
}
