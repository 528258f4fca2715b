#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A cone light; the cone angles are in degrees. It may cast a shadow through its shadow map.
    /// </summary>
    public class BDESpotLight : BDELight
    {
        public Color LightColor = Color.White;
        public float LightRadius;
        public float LightIntensity = 1;
        public float LightInnerConeAngle;
        public float LightOuterConeAngle;

        public BDESpotLight() : base() { }

        public BDESpotLight(int shadowMapSize) : base(shadowMapSize) { }

        public BoundingSphere CullingSphere { get { return new BoundingSphere(LightPosition, LightRadius); } }
    }
}
