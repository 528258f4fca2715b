#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// One entry of a menu, in its own font. The selected entry is drawn yellow and pulses.
    /// </summary>
    public class BDEMenuEntry
    {
        private readonly string fontName;
        private SpriteFont font;

        /// <summary>
        /// Eases from 0 to 1 while the entry is selected and back when it is not.
        /// </summary>
        private float selectionFade;

        public event EventHandler<BDEPlayerIndexEventArgs> Selected;

        public BDEMenuEntry(string fontName, string text)
        {
            this.fontName = fontName;
            Text = text;
        }

        public string Text { get; set; }
        public Vector2 Position { get; set; }

        /// <summary>
        /// Loaded on first use from the shared content manager.
        /// </summary>
        private SpriteFont Font
        {
            get { return font ?? (font = GalnoTroGame.ContentManager.Load<SpriteFont>(fontName)); }
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new BDEPlayerIndexEventArgs(playerIndex));
        }

        public virtual void Update(BDEMenuScreen screen, bool isSelected, GameTime gameTime)
        {
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            selectionFade = isSelected ? Math.Min(selectionFade + fadeSpeed, 1) : Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws inside the screen's SpriteBatch.Begin/End, with Position at the left of the
        /// text's vertical middle.
        /// </summary>
        public virtual void Draw(BDEMenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color = (isSelected ? Color.Yellow : Color.White) * screen.TransitionAlpha;

            float pulse = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1;
            float scale = 1 + pulse * 0.05f * selectionFade;

            Vector2 origin = new Vector2(0, Font.LineSpacing / 2);
            screen.ScreenManager.SpriteBatch.DrawString(Font, Text, Position, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        public int GetWidth(BDEMenuScreen screen) { return (int)Font.MeasureString(Text).X; }
        public int GetHeight(BDEMenuScreen screen) { return Font.LineSpacing; }
    }
}
