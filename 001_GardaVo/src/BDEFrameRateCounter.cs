#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Counts the frames drawn each second. SKELETON, to be completed.
    /// </summary>
    public class BDEFrameRateCounter : DrawableGameComponent
    {
        public BDEFrameRateCounter(Game game) : base(game) { }
    }
}
