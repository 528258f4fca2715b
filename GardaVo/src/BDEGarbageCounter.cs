using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GardaVo
{
    public class BDEGarbageCounter :DrawableGameComponent
    {
        /// <summary>
        /// A value of -1 means no baseline yet, so the first Update records one.
        /// </summary>
        long baseGarbage = -1;
        TimeSpan resetTime = TimeSpan.Zero;
        long elapsedGarbage;

        public string GarbageString
        {
            get
            {
                // For example, 500000 bytes gathered over 2000 ms gives 500000 / 2 / 1000 = 250
                // thousand bytes per second.
                if (resetTime.TotalMilliseconds != 0)
                {
                    //Garbage accumulated per second, in thousands of bytes.
                    return ((int)(elapsedGarbage / (resetTime.TotalMilliseconds / 1000.0) / 1000.0)).ToString();
                }
                else
                {
                    //Empty until time has passed.
                    return string.Empty;
                }

            }
        }

        public BDEGarbageCounter(Game game)
            :base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Get the total memory currently allocated, without forcing a collection
            long currentGarbage = GC.GetTotalMemory(false);

            // elapsedGarbage + baseGarbage equals last frame's reading, so any drop since the
            // previous frame restarts the measurement.
            if ((currentGarbage < (elapsedGarbage + baseGarbage)) || (baseGarbage == -1))
            {
                // If we have never set the baseline Garbage, do so now.
                // If the current total memory used is less than our base plus the previous amount elapsed
                // we must have done a GC (e.g. the Garbage Count has gone down)
                resetTime = TimeSpan.Zero;
                elapsedGarbage = 0;
                baseGarbage = currentGarbage;
            }
            else
            {
                //track for how long garbage has been accumulating
                resetTime += gameTime.ElapsedGameTime;
            }

            // calculate the amount of garbage we've accumulated since our base count.
            elapsedGarbage = currentGarbage - baseGarbage;
        }
    }
}
