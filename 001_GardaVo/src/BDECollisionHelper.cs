#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Narrow-phase intersection tests that fill CollisionData. SKELETON, to be completed.
    /// </summary>
    public class BDECollisionHelper
    {
        public BoundingFrustum frustum1 = new BoundingFrustum(Matrix.Identity);

        public bool GetIntersection(ref Ray a, ref BoundingSphere b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref Ray a, ref BoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref Ray a, ref BDEObjectOrientedBoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BoundingSphere a, ref BoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BoundingSphere a, ref BoundingSphere b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BoundingSphere a, ref BDEObjectOrientedBoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BoundingBox a, ref BoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BoundingBox a, ref BDEObjectOrientedBoundingBox b, bool returnPhysicsData, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BDEObjectOrientedBoundingBox a, ref BDEObjectOrientedBoundingBox b, bool returnPhysicsData, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersection(ref BoundingFrustum a, ref BDEObjectOrientedBoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersectionNew(ref BoundingFrustum a, ref BoundingSphere b, out CollisionData data) { throw new NotImplementedException(); }
        public bool GetIntersectionNew(ref BoundingFrustum a, ref BoundingBox b, out CollisionData data) { throw new NotImplementedException(); }
    }
}
