/*
 * Presents the title menu over a full-screen background and, once Play Game is chosen, runs the
 * sequence of levels. It creates the player and HUD, then NextLevel removes the current level and
 * HUD, builds the next numbered HoboLevel and passes it to the loading screen. In trial mode the
 * menu gains a Buy Game entry, and play stops at a purchase screen once five levels have been
 * started. The controlling player index is copied from PressStartScreen on every input pass.
 */
using GardaVo;
using GardaVo.Extensions;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Levels;

namespace AngryHoboPC.Screens
{
    /// <summary>
    /// The main menu, which also starts and advances the levels.
    /// </summary>
    public class MainMenu : BDEMenuScreen
    {


        #region Properties

        public HoboLevel CurrentLevel
        {
            get { return _CurrentLevel; }
        }

        #endregion


        #region Initialization

        HoboLevel _CurrentLevel;
        /// <summary>
        /// Number of the level last started. It is 0 until Play Game, so the first NextLevel builds
        /// level 1.
        /// </summary>
        int LevelNumber = 0;

        Player playerOne;
        HUD hud;

        /// <summary>
        /// Kept from the Play Game selection so NextLevel can pass that player's index to the
        /// screens it adds.
        /// </summary>
        BDEPlayerIndexEventArgs playerIndex;

        Texture2D background;
        Rectangle backgroundRec;


        string playGame;
        string options;
        string credits;
        string buyGame;
        string exit;
       
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenu()
            : base("HoboFont", "Crazy Hobo")
        {

            playGame = "Play Game";
            options = "Controls";
            credits = "Credits";
            buyGame = "Buy Game";
            exit = "Exit";

            // Create our menu entries.

            BDEMenuEntry playGameMenuEntry = new BDEMenuEntry("HoboFont", playGame);
            BDEMenuEntry optionsMenuEntry = new BDEMenuEntry("HoboFont", options);
            BDEMenuEntry creditsMenuEntry = new BDEMenuEntry("HoboFont", credits);
            BDEMenuEntry exitMenuEntry = new BDEMenuEntry("HoboFont", exit);
            BDEMenuEntry buyGameMenuEntry = new BDEMenuEntry("HoboFont", buyGame);

            
            

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            // Exit is routed to the cancel handler.
            exitMenuEntry.Selected += OnCancel;
            buyGameMenuEntry.Selected += OnBuy;
            creditsMenuEntry.Selected += OnCredits;
            optionsMenuEntry.Selected += OnOptions;
           
            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);

            // The Buy Game entry exists only in trial mode and is added just before Exit, so it
            // sits directly above it.
            if (Guide.IsTrialMode)
            {
                MenuEntries.Add(buyGameMenuEntry);
            }
            
            MenuEntries.Add(exitMenuEntry);
        }
        
        


        public override void LoadContent()
        {

            base.LoadContent();

            background = GalnoTroGame.ContentManager.Load<Texture2D>("HoboMenu");

            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            // The background is stretched to the full viewport whatever the texture's own size.
            backgroundRec = new Rectangle(0, 0, viewport.Width, viewport.Height);


            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                // GetValueOrDefault yields PlayerIndex.One for a null index, so the null check
                // stops player one from matching when no controlling player is set.
                if (gamer.PlayerIndex == PressStartScreen.ControllingPlayerIndex.GetValueOrDefault() && PressStartScreen.ControllingPlayerIndex != null)
                {
                    gamer.Presence.PresenceMode = (GamerPresenceMode)46;
                    // Only the first matching gamer's presence is changed.
                    break;
                }
            }




        }



       
        /// <summary>
        /// Draws the background screen.
        /// </summary>

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = ScreenManager.GraphicsDevice;
            SpriteBatch BG = ScreenManager.SpriteBatch;

            BG.Begin();
            BG.Draw(background, backgroundRec, Color.White);
            BG.End();

            base.Draw(gameTime);

            
        }

        #endregion


        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {

            // Copied before base handling so this pass uses whatever index PressStartScreen
            // currently holds.
            ControllingPlayer = PressStartScreen.ControllingPlayerIndex;

            base.HandleInput(input, gameTime);
        }

        protected override void UpdateMenuEntryLocations()
        {
            
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            // Entries are centered on a column at 85% of the screen width,
            // starting at 60% of the screen height.
            float x = viewport.Width * .85f;
            

            // For example, on a 1280×720 viewport the column centre is x = 1088 and the first
            // entry starts at y = 432; a 200-wide entry is placed at x = 988.
            Vector2 position = new Vector2(0f, viewport.Height * .6f);

            // Update each menu entry's location in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                BDEMenuEntry menuEntry = menuEntries[i];

                // each entry is to be centered horizontally


                position.X = x - (menuEntry.GetWidth(this) / 2);

                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);




            }


        }




        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, BDEPlayerIndexEventArgs e)
        {
            // The opening music is stopped only when it exists and is playing.
            if(GalnoTroGames.openingMusic != null)
                if (GalnoTroGames.openingMusic.IsPlaying)
                {
                    GalnoTroGames.openingMusic.Stop(AudioStopOptions.AsAuthored);
                }

            
            playerOne = new Player();
            // The new player starts 15 units up on y.
            playerOne.Position += new Vector3(0, 15, 0);
            playerOne.CurrentScreen = this;
            // NextLevel replaces this HUD with a new one when it builds a level.
            hud = new HUD(playerOne);

            playerIndex = e;

            NextLevel();

        }

        public void NextLevel()
        {

            #region Stop Current Level

            // Skipped on the first call. Later calls remove the finished level (with the extra
            // true flag) and its HUD from the screen manager, then force a garbage collection.
            if (_CurrentLevel != null)
            {
                GalnoTroGame.ScreenManager.RemoveScreen(_CurrentLevel, true);
                GalnoTroGame.ScreenManager.RemoveScreen(hud);

                GC.GetTotalMemory(false);
                GC.Collect();
                GC.GetTotalMemory(false);


            }

            #endregion

            // With 5 levels already started, trial players get the purchase screen and LevelNumber
            // stays at 5, so no new level is built. Full-game players go on to level 6 and beyond.
            if (LevelNumber >= 5)
            {
                if (Guide.IsTrialMode)
                {
                    GalnoTroGame.ScreenManager.AddScreen(new BuyGameScreen(), playerIndex.PlayerIndex);

                    
                }
                else
                {
                    LevelNumber++;

                    // The previous level is passed to the loading screen together with the new
                    // one.
                    BDELevel oldLevel = _CurrentLevel;

                    // Static tile item state is reset before the new level is constructed.
                    Levels.LevelTile.ResetLevelItems();

                    // The level, the player's level reference and a fresh HUD are created together
                    // so all three refer to the same level; the else branch repeats this sequence.
                    _CurrentLevel = new HoboLevel(this, playerOne, LevelNumber);
                    playerOne.Level = _CurrentLevel;
                    hud = new HUD(playerOne);

                    HoboLoadingScreen.Load(ScreenManager, playerIndex.PlayerIndex, oldLevel, _CurrentLevel, hud);

                }
            }
            else
            {
                LevelNumber++;



                BDELevel oldLevel = _CurrentLevel;

                Levels.LevelTile.ResetLevelItems();

                _CurrentLevel = new HoboLevel(this, playerOne, LevelNumber);
                playerOne.Level = _CurrentLevel;
                hud = new HUD(playerOne);

                HoboLoadingScreen.Load(ScreenManager, playerIndex.PlayerIndex, oldLevel, _CurrentLevel, hud);

            }


        }

        // When the user cancels the main menu, exit the game.
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }

        void OnBuy(object sender, BDEPlayerIndexEventArgs e)
        {


            // CanBuyGame comes from the GardaVo extensions; nothing happens when it returns false.
            if (e.PlayerIndex.CanBuyGame())
            {

                try
                {
                    Guide.ShowMarketplace(e.PlayerIndex);
                }
                catch
                {
                    // Any exception from opening the marketplace is reported as a sign-in
                    // requirement in a one-button alert, shown asynchronously with no callback.
                    Guide.BeginShowMessageBox("Sign-in Required", "To purchase Crazy Hobo, you must be signed into Live.", new List<string> { "OK" }, 0, MessageBoxIcon.Alert, null, null);

                }
            }

        }

        void OnCredits(object sender, BDEPlayerIndexEventArgs e)
        {

            // Pushed on top of the menu with no controlling player passed; the controls screen
            // below is added the same way.
            GalnoTroGame.ScreenManager.AddScreen(new CreditsScreen(), null);
        }

        // created a simple scren for controls instead
        void OnOptions(object sender, BDEPlayerIndexEventArgs e)
        {
            GalnoTroGame.ScreenManager.AddScreen(new ControlsScreen(), null);
        }
    }
}
