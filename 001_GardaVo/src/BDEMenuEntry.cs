#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// One entry of a menu, in its own font. SKELETON, to be completed.
    /// </summary>
    public class BDEMenuEntry
    {
        public event EventHandler<BDEPlayerIndexEventArgs> Selected;

        public BDEMenuEntry(string fontName, string text) { }

        public Vector2 Position { get; set; }

        public int GetWidth(BDEMenuScreen screen) { throw new NotImplementedException(); }
        public int GetHeight(BDEMenuScreen screen) { throw new NotImplementedException(); }
    }
}
