/*
 * Update adds each frame's game time and, once a full second has built up, copies the frames
 * counted by Draw into FrameRate and restarts the count. Subtracting one second instead of zeroing
 * carries the excess into the next window, so the windows do not drift. FrameRate reads 0 until
 * the first window ends.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Counts the frames drawn each second.
    /// </summary>
    public class BDEFrameRateCounter : DrawableGameComponent
    {
        private static readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);
        private TimeSpan elapsedTime = TimeSpan.Zero;
        private int frameCounter;

        public BDEFrameRateCounter(Game game) : base(game) { }

        /// <summary>
        /// Frames drawn during the last whole second.
        /// </summary>
        public int FrameRate { get; private set; }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime >= OneSecond)
            {
                elapsedTime -= OneSecond;
                FrameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            frameCounter++;
        }
    }
}
