#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// The screen stack: updates screens top to bottom, gives input to the top one that may take
    /// it, and draws them bottom to top. It also loads the audio banks and moves the active camera.
    /// </summary>
    public class BDEScreenManager : DrawableGameComponent
    {
        private readonly List<BDEGameScreen> screens = new List<BDEGameScreen>();
        private readonly List<BDEGameScreen> screensToUpdate = new List<BDEGameScreen>();
        private readonly BDEInputState input = new BDEInputState();
        private bool isInitialized;

        public BDEScreenManager(Game game) : base(game) { }

        public SpriteBatch SpriteBatch { get; private set; }

        public override void Initialize()
        {
            // base.Initialize runs LoadContent, which loads the screens added so far.
            base.Initialize();
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            GalnoTroGame.AudioEngine.LoadContent();
            foreach (BDEGameScreen screen in screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (BDEGameScreen screen in screens)
                screen.UnloadContent();
            GalnoTroGame.AudioEngine.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            input.Update();

            // Screens may add or remove screens while updating, so walk a copy.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                BDEGameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // A HUD neither takes focus nor covers the level beneath it.
                if (!screen.IsHUD && (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active))
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input, gameTime);
                        otherScreenHasFocus = true;
                    }
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // The camera follows what the screens moved; its view feeds this frame's draw.
            GalnoTroGame.ActiveCamera.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (BDEGameScreen screen in screens)
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Adds a screen on top; its content loads now, or with the manager's if not yet loaded.
        /// </summary>
        public void AddScreen(BDEGameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;
            if (isInitialized)
                screen.LoadContent();
            screens.Add(screen);
        }

        public void AddScreen(BDEGameScreen screen) { AddScreen(screen, null); }

        public void RemoveScreen(BDEGameScreen screen) { RemoveScreen(screen, false); }

        /// <summary>
        /// Removes a screen, if it is still in the stack. keepContent leaves its content loaded:
        /// MainMenu.NextLevel removes the old level this way and hands it to the loading screen,
        /// which unloads it.
        /// </summary>
        public void RemoveScreen(BDEGameScreen screen, bool keepContent)
        {
            if (!screens.Remove(screen))
                return;
            screensToUpdate.Remove(screen);
            if (isInitialized && !keepContent)
                screen.UnloadContent();
        }

        /// <summary>
        /// A copy, so callers may exit screens while walking it.
        /// </summary>
        public BDEGameScreen[] GetScreens()
        {
            return screens.ToArray();
        }
    }
}
