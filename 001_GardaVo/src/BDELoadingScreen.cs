#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Waits for the other screens to leave, unloads the old level, then adds the new screens.
    /// SKELETON, to be completed.
    /// </summary>
    public class BDELoadingScreen : BDEGameScreen
    {
        protected bool otherScreensAreGone;
        protected bool loadingIsSlow;
        protected double messageTimer;
        protected SpriteFont font;

        protected BDELoadingScreen(BDEScreenManager screenManager, BDELevel optionalLevelToUnload, bool loadingIsSlow,
            string fontName, BDEGameScreen[] screensToLoad) { }
    }
}
