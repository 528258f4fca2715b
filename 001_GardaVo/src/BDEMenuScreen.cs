#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A screen of menu entries under a title. SKELETON, to be completed.
    /// </summary>
    public class BDEMenuScreen : BDEGameScreen
    {
        protected List<BDEMenuEntry> menuEntries = new List<BDEMenuEntry>();

        public BDEMenuScreen(string fontName, string menuTitle) { }

        public IList<BDEMenuEntry> MenuEntries { get { return menuEntries; } }
        public SpriteFont Font { get; private set; }

        protected virtual void UpdateMenuEntryLocations() { }
        protected virtual void OnCancel(PlayerIndex playerIndex) { ExitScreen(); }
        protected void OnCancel(object sender, BDEPlayerIndexEventArgs e) { OnCancel(e.PlayerIndex); }
    }
}
