/*
 * Point light of radius 130 and intensity 4. Its Random has the fixed seed 220, so every instance
 * gets the same colour, with each channel in 25–254.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;
#endregion

namespace AngryHoboPC.GameObjects
{
    public class PointLight : BDEPointLight
    {
        Random rand;

        public PointLight()
        {
            LightRadius = 130;
            LightIntensity = 4f;
            
            rand = new Random(220);

            LightColor = new Color(rand.Next(25, 255), rand.Next(25, 255), rand.Next(25,255));
        }
    }
}
