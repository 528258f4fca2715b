#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// An omni light of a radius, colour and intensity; it casts no shadow.
    /// </summary>
    public class BDEPointLight : BDELight
    {
        public Color LightColor = Color.White;
        public float LightRadius;
        public float LightIntensity = 1;

        public BoundingSphere CullingSphere { get { return new BoundingSphere(LightPosition, LightRadius); } }
    }
}
