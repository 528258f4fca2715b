#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// The screen stack. SKELETON, to be completed.
    /// </summary>
    public class BDEScreenManager : DrawableGameComponent
    {
        public BDEScreenManager(Game game) : base(game) { }

        public SpriteBatch SpriteBatch { get; private set; }

        public void AddScreen(BDEGameScreen screen, PlayerIndex? controllingPlayer) { throw new NotImplementedException(); }
        public void AddScreen(BDEGameScreen screen) { AddScreen(screen, null); }
        public void RemoveScreen(BDEGameScreen screen) { throw new NotImplementedException(); }
        public void RemoveScreen(BDEGameScreen screen, bool unloadContent) { throw new NotImplementedException(); }
        public BDEGameScreen[] GetScreens() { throw new NotImplementedException(); }
    }
}
