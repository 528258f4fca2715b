/*
 * Contact location, normal, depth and a Contains flag, without the object.
 */
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public struct CollisionData
    {
        public Vector3 Location;
        public Vector3 Normal;
        public float Depth;
        public bool Contains;
    }
}
