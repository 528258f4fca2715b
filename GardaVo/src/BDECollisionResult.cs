/*
 * Plain data: the level object hit, with contact position, normal, depth and a Contains flag.
 */
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public struct BDECollisionResult
    {
        public BDELevelObject CollisionObject;
        public Vector3 CollisionPosition;
        public Vector3 CollisionNormal;
        public float CollisionDepth;
        public bool Contains;
    }
}
