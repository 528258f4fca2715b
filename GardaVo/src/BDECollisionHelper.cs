/*
 * Decides whether a ray, sphere, box or frustum meets another volume, and on a hit fills a fresh
 * CollisionData with normal, depth, contact point and containment. Axis-aligned boxes are
 * converted and passed to the oriented-box overloads, and all frustum overloads share InFrustum,
 * so most of the maths lives in a few methods. Boxes are worked in their own frame: Axis takes a
 * local axis from the orientation matrix, At takes the matching half-extent, and Radius gives the
 * box's half-length along a direction. No method reads or writes a field, so calls can come in any
 * order.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Narrow-phase intersection tests that fill CollisionData. Overloads without a bool give a
    /// normal from the second volume toward the first (the way that moves the first out); the two
    /// with returnPhysicsData give it from the first toward the second. Depth is the penetration
    /// depth, or for rays the world distance from the ray's origin to the hit. Axis-aligned boxes
    /// are tested as oriented boxes with no rotation.
    /// </summary>
    public class BDECollisionHelper
    {
        public BoundingFrustum frustum1 = new BoundingFrustum(Matrix.Identity);

        #region Rays
        /// <summary>
        /// Solves |m + t·d|² = r² for the nearer root t = -along - sqrt(disc). Because d is
        /// normalised, t is a world distance. Example: origin (0,0,-5), direction (0,0,1), unit
        /// sphere at the origin: along = -5, c = 24, disc = 1, so Depth is 4 and Location is
        /// (0,0,-1).
        /// </summary>
        public bool GetIntersection(ref Ray a, ref BoundingSphere b, out CollisionData data)
        {
            data = new CollisionData();
            Vector3 d = Vector3.Normalize(a.Direction), m = a.Position - b.Center;
            float along = Vector3.Dot(m, d), c = m.LengthSquared() - b.Radius * b.Radius;
            float disc = along * along - c;
            // Outside and heading away, or passing beside.
            if ((c > 0 && along > 0) || disc < 0)
            {
                return false;
            }
            // From inside the sphere (c <= 0), disc cannot be negative, so such a ray always hits.
            // Its root is negative and is clamped to 0, which puts the hit at the ray's origin.
            data.Depth = Math.Max(0, -along - (float)Math.Sqrt(disc));
            data.Location = a.Position + d * data.Depth;
            data.Normal = c > 0 ? data.Location - b.Center : -d;
            return true;
        }

        public bool GetIntersection(ref Ray a, ref BoundingBox b, out CollisionData data)
        {
            BDEObjectOrientedBoundingBox box = BDEObjectOrientedBoundingBox.CreateFromBoundingBox(b);
            return GetIntersection(ref a, ref box, out data);
        }

        /// <summary>
        /// Slab test in the box's frame. A ray starting inside hits at depth 0.
        /// </summary>
        public bool GetIntersection(ref Ray a, ref BDEObjectOrientedBoundingBox b, out CollisionData data)
        {
            data = new CollisionData();
            Matrix m = Matrix.CreateFromQuaternion(b.Orientation);
            Vector3 d = Vector3.Normalize(a.Direction), rel = a.Position - b.Center;
            // Because tMin starts at 0, slabs entered behind the origin are ignored. If the origin
            // is inside all three slabs, axis stays -1, which gives Depth 0 and the normal -d.
            float tMin = 0, tMax = float.MaxValue, entrySign = 0;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                Vector3 ax = Axis(m, i);
                float o = Vector3.Dot(rel, ax), dir = Vector3.Dot(d, ax), h = At(b.HalfExtent, i);
                // A ray parallel to this slab never crosses its planes. It misses if it starts
                // outside the slab, and otherwise this axis sets no limit.
                if (Math.Abs(dir) < 1e-8f)
                {
                    if (Math.Abs(o) > h) { return false; }
                    continue;
                }
                // These are the distances to the slab's two planes. Example: unit half-extents,
                // origin (-3,0,0), direction (1,0,0): on X t1 = 2 and t2 = 4, so tMin = 2 with
                // entrySign -1. Y and Z are parallel and pass, giving Depth 2, Location (-1,0,0)
                // and Normal (-1,0,0).
                float t1 = (-h - o) / dir, t2 = (h - o) / dir;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                // The last slab entered holds the face that was hit. That face's normal points
                // against the ray, hence the negated sign.
                if (t1 > tMin) { tMin = t1; axis = i; entrySign = -Math.Sign(dir); }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) { return false; }
            }
            data.Depth = tMin;
            data.Location = a.Position + d * tMin;
            data.Normal = axis < 0 ? -d : Axis(m, axis) * entrySign;
            return true;
        }
        #endregion

        #region Spheres
        public bool GetIntersection(ref BoundingSphere a, ref BoundingBox b, out CollisionData data)
        {
            BDEObjectOrientedBoundingBox box = BDEObjectOrientedBoundingBox.CreateFromBoundingBox(b);
            return GetIntersection(ref a, ref box, out data);
        }

        public bool GetIntersection(ref BoundingSphere a, ref BoundingSphere b, out CollisionData data)
        {
            data = new CollisionData();
            Vector3 n = a.Center - b.Center;
            float dist = n.Length();
            if (dist > a.Radius + b.Radius)
            {
                return false;
            }
            // Example: a at (3,0,0) and b at the origin, both radius 2: dist is 3, Normal is
            // (1,0,0) from b toward a, Depth is 1 and Location is (2,0,0) on b's surface. Touching
            // spheres count as a hit with Depth 0. Coincident centres have no direction between
            // them, so Up is used.
            data.Normal = dist > 0 ? n / dist : Vector3.Up;
            data.Depth = a.Radius + b.Radius - dist;
            data.Location = b.Center + data.Normal * b.Radius;
            data.Contains = dist + Math.Min(a.Radius, b.Radius) <= Math.Max(a.Radius, b.Radius);
            return true;
        }

        /// <summary>
        /// Uses the closest point of the box to the sphere's centre; a centre inside the box is
        /// pushed out through the nearest face.
        /// </summary>
        public bool GetIntersection(ref BoundingSphere a, ref BDEObjectOrientedBoundingBox b, out CollisionData data)
        {
            data = new CollisionData();
            Matrix m = Matrix.CreateFromQuaternion(b.Orientation);
            // closest starts at the box centre and adds the clamped local coordinate on each axis,
            // ending as the box point nearest the sphere's centre.
            Vector3 rel = a.Center - b.Center, closest = b.Center, faceNormal = Vector3.Zero;
            float faceDist = float.MaxValue, farCorner = 0;
            bool inside = true, sphereInBox = true;
            for (int i = 0; i < 3; i++)
            {
                Vector3 ax = Axis(m, i);
                float p = Vector3.Dot(rel, ax), h = At(b.HalfExtent, i), toFace = h - Math.Abs(p);
                closest += ax * MathHelper.Clamp(p, -h, h);
                inside &= toFace >= 0;
                // sphereInBox needs every face to be at least a radius away. farCorner sums the
                // squared distance to the farthest corner, so the box lies inside the sphere when
                // that sum is at most r squared. toFace is negative on any axis where the centre
                // lies beyond the box.
                sphereInBox &= toFace >= a.Radius;
                farCorner += (Math.Abs(p) + h) * (Math.Abs(p) + h);
                if (toFace < faceDist)
                {
                    faceDist = toFace;
                    faceNormal = p >= 0 ? ax : -ax;
                }
            }
            if (inside)
            {
                data.Normal = faceNormal;
                // The centre must travel faceDist to reach the nearest face and then the radius
                // further to clear it. Location is the point on that face.
                data.Depth = a.Radius + faceDist;
                data.Location = a.Center + faceNormal * faceDist;
            }
            else
            {
                Vector3 n = a.Center - closest;
                float dist = n.Length();
                // Example: unit half-extents, centre (1.5,0,0), radius 1: closest is (1,0,0), dist
                // is 0.5 and Depth is 0.5. farCorner is 2.5² + 1 + 1 = 8.25, which exceeds 1, so
                // Contains is false.
                if (dist > a.Radius) { return false; }
                data.Normal = n;
                data.Depth = a.Radius - dist;
                data.Location = closest;
            }
            data.Contains = sphereInBox || farCorner <= a.Radius * a.Radius;
            return true;
        }
        #endregion

        #region Boxes
        /// <summary>
        /// The oriented test returns the normal from a toward b. Negating it gives the b-to-a
        /// direction used by the overloads without a bool.
        /// </summary>
        public bool GetIntersection(ref BoundingBox a, ref BoundingBox b, out CollisionData data)
        {
            BDEObjectOrientedBoundingBox boxA = BDEObjectOrientedBoundingBox.CreateFromBoundingBox(a);
            BDEObjectOrientedBoundingBox boxB = BDEObjectOrientedBoundingBox.CreateFromBoundingBox(b);
            bool hit = GetIntersection(ref boxA, ref boxB, true, out data);
            data.Normal = -data.Normal;
            return hit;
        }

        public bool GetIntersection(ref BoundingBox a, ref BDEObjectOrientedBoundingBox b, bool returnPhysicsData, out CollisionData data)
        {
            BDEObjectOrientedBoundingBox box = BDEObjectOrientedBoundingBox.CreateFromBoundingBox(a);
            return GetIntersection(ref box, ref b, returnPhysicsData, out data);
        }

        /// <summary>
        /// Separating axis test on the 15 axes: three faces of each box and the nine edge
        /// crossings. The axis of least overlap gives the normal and depth.
        /// </summary>
        public bool GetIntersection(ref BDEObjectOrientedBoundingBox a, ref BDEObjectOrientedBoundingBox b, bool returnPhysicsData, out CollisionData data)
        {
            data = new CollisionData();
            Matrix ma = Matrix.CreateFromQuaternion(a.Orientation), mb = Matrix.CreateFromQuaternion(b.Orientation);
            Vector3 t = b.Center - a.Center;
            float least = float.MaxValue;
            bool aInB = true, bInA = true;
            for (int k = 0; k < 15; k++)
            {
                // Axes 0-2 are a's face axes and 3-5 are b's. Axes 6-14 cross a's axis (k-6)/3
                // with b's axis (k-6)%3; for example, k = 7 crosses a's X with b's Y.
                Vector3 l = k < 3 ? Axis(ma, k) : k < 6 ? Axis(mb, k - 3) : Vector3.Cross(Axis(ma, (k - 6) / 3), Axis(mb, (k - 6) % 3));
                // Parallel edges give no new axis.
                if (l.LengthSquared() < 1e-6f) { continue; }
                l.Normalize();
                // ra and rb are the boxes' half-lengths along l, and dist is the centre offset
                // along it. An overlap of exactly 0 (touching) still counts as a hit.
                float ra = Radius(ref ma, a.HalfExtent, l), rb = Radius(ref mb, b.HalfExtent, l), dist = Vector3.Dot(t, l);
                float overlap = ra + rb - Math.Abs(dist);
                if (overlap < 0) { return false; }
                // Containment is judged on face axes only. b fits in a when its extent lies within
                // a's on all three of a's axes, and aInB is the reverse.
                if (k < 3) { bInA &= Math.Abs(dist) + rb <= ra; }
                else if (k < 6) { aInB &= Math.Abs(dist) + ra <= rb; }
                // Strict < keeps the first of equal overlaps, so a face axis beats a later cross
                // axis along the same line. Example: unrotated boxes with half-extents 1, a at the
                // origin and b at (1.5,0,0): X overlaps by 0.5, the least, giving Normal (1,0,0),
                // Depth 0.5 and Location (0.75,0,0), halfway between a's face at 1 and b's face at
                // 0.5.
                if (overlap < least)
                {
                    least = overlap;
                    data.Normal = dist >= 0 ? l : -l;
                    data.Location = a.Center + data.Normal * (ra - overlap * 0.5f);
                }
            }
            data.Depth = least;
            data.Contains = aInB || bInA;
            return true;
        }
        #endregion

        #region Frusta
        public bool GetIntersection(ref BoundingFrustum a, ref BDEObjectOrientedBoundingBox b, out CollisionData data)
        {
            return InFrustum(a, b.Center, Matrix.CreateFromQuaternion(b.Orientation), b.HalfExtent, 0, out data);
        }

        public bool GetIntersectionNew(ref BoundingFrustum a, ref BoundingSphere b, out CollisionData data)
        {
            return InFrustum(a, b.Center, Matrix.Identity, Vector3.Zero, b.Radius, out data);
        }

        public bool GetIntersectionNew(ref BoundingFrustum a, ref BoundingBox b, out CollisionData data)
        {
            return InFrustum(a, (b.Min + b.Max) * 0.5f, Matrix.Identity, (b.Max - b.Min) * 0.5f, 0, out data);
        }

        /// <summary>
        /// Visibility test: the volume is outside when it lies wholly beyond one plane (the planes
        /// face outward).
        /// </summary>
        private static bool InFrustum(BoundingFrustum f, Vector3 center, Matrix m, Vector3 half, float radius, out CollisionData data)
        {
            // These fields are filled before the test, so a miss returns them set as well. Normal
            // is always the near plane's, and Depth stays 0.
            data = new CollisionData { Location = center, Normal = f.Near.Normal, Contains = true };
            // Only the six planes are tested. A volume outside the frustum near an edge or corner,
            // beyond no single plane, still counts as a hit.
            for (int i = 0; i < 6; i++)
            {
                Plane p = i == 0 ? f.Near : i == 1 ? f.Far : i == 2 ? f.Left : i == 3 ? f.Right : i == 4 ? f.Top : f.Bottom;
                // s is the centre's signed distance past the plane, and r is the volume's reach
                // along its normal; a sphere passes zero half-extents, so its r is just the
                // radius. Example: radius 1 with s = 0.5 is kept (s - r = -0.5) but clears
                // Contains (s + r = 1.5).
                float r = radius + Radius(ref m, half, p.Normal), s = p.DotCoordinate(center);
                if (s - r > 0) { return false; }
                data.Contains &= s + r <= 0;
            }
            return true;
        }
        #endregion

        #region Helpers
        private static Vector3 Axis(Matrix m, int i)
        {
            // XNA's Backward is the matrix's third row, the box's local +Z. It therefore pairs
            // with HalfExtent.Z, just as Right and Up pair with X and Y.
            return i == 0 ? m.Right : i == 1 ? m.Up : m.Backward;
        }

        private static float At(Vector3 v, int i)
        {
            return i == 0 ? v.X : i == 1 ? v.Y : v.Z;
        }

        /// <summary>
        /// Half the length of a box's projection on a unit axis.
        /// </summary>
        private static float Radius(ref Matrix m, Vector3 half, Vector3 l)
        {
            // Example: an unrotated box with half-extents (1,2,3) and l = (0,1,0) gives 2. A
            // diagonal l adds a share of each extent.
            return half.X * Math.Abs(Vector3.Dot(m.Right, l)) + half.Y * Math.Abs(Vector3.Dot(m.Up, l))
                + half.Z * Math.Abs(Vector3.Dot(m.Backward, l));
        }
        #endregion
    }
}
