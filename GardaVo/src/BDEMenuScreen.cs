/*
 * HandleInput moves the highlighted index through menuEntries and then fires either the chosen
 * entry or the cancel path. Update tells each entry whether it is highlighted, and Draw lays the
 * entries out again before drawing them and the title in one sprite batch. LoadContent must load
 * the font before the first Draw. Cancelling exits the screen unless a subclass overrides
 * OnCancel.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A screen of menu entries under a title. Up and down move the selection (wrapping), select
    /// raises the entry's Selected, cancel calls OnCancel.
    /// </summary>
    public class BDEMenuScreen : BDEGameScreen
    {
        protected List<BDEMenuEntry> menuEntries = new List<BDEMenuEntry>();
        private readonly string fontName;
        private readonly string menuTitle;
        private int selectedEntry;

        public BDEMenuScreen(string fontName, string menuTitle)
        {
            this.fontName = fontName;
            this.menuTitle = menuTitle;
        }

        public IList<BDEMenuEntry> MenuEntries { get { return menuEntries; } }
        public SpriteFont Font { get; private set; }

        public override void LoadContent()
        {
            Font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            // With no entries, the modulo below would divide by zero, so input is ignored.
            if (menuEntries.Count == 0)
                return;

            // Adding Count - 1 rather than subtracting 1 keeps the index non-negative. With three
            // entries, moving up from 0 gives (0 + 2) % 3 = 2, the last entry.
            if (input.IsMenuUp(ControllingPlayer))
                selectedEntry = (selectedEntry + menuEntries.Count - 1) % menuEntries.Count;

            if (input.IsMenuDown(ControllingPlayer))
                selectedEntry = (selectedEntry + 1) % menuEntries.Count;

            PlayerIndex playerIndex;
            // Select is checked first, so it wins when select and cancel both arrive in one frame.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);
        }

        /// <summary>
        /// Stacks the entries centred, from 40% of the screen height down.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 position = new Vector2(0, viewport.Height * 0.4f);

            foreach (BDEMenuEntry menuEntry in menuEntries)
            {
                position.X = viewport.Width / 2 - menuEntry.GetWidth(this) / 2;
                menuEntry.Position = position;
                position.Y += menuEntry.GetHeight(this);
            }
        }

        protected virtual void OnCancel(PlayerIndex playerIndex) { ExitScreen(); }
        /// <summary>
        /// This overload fits the event-handler shape, so an entry's event can be wired straight to
        /// cancelling.
        /// </summary>
        protected void OnCancel(object sender, BDEPlayerIndexEventArgs e) { OnCancel(e.PlayerIndex); }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(this, i == selectedEntry, gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Layout is redone on every draw, so it follows the current viewport and entry sizes.
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Draw(this, i == selectedEntry, gameTime);

            // The title slides up as the screen transitions off.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // A TransitionPosition of 0 keeps the title at y = 80. A value of 0.5 gives 80 - 25 =
            // 55, and 1 gives -20, above the screen.
            Vector2 titlePosition = new Vector2(viewport.Width / 2, 80 - TransitionPosition * TransitionPosition * 100);
            // Putting the origin at the text's centre makes titlePosition the title's centre, also
            // at the 1.25 scale.
            Vector2 titleOrigin = Font.MeasureString(menuTitle) / 2;
            Color titleColor = Color.White * TransitionAlpha;
            spriteBatch.DrawString(Font, menuTitle, titlePosition, titleColor, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
