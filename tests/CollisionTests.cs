/*
 * Checks BDECollisionHelper's narrow-phase tests against hand-worked geometry. Each test builds
 * volumes from XNA types and BDEObjectOrientedBoundingBox, calls one GetIntersection overload, and
 * compares the returned CollisionData's Depth, Normal, Location or Contains with values traced
 * from the shapes. The normal is normalised before it is compared, so only its direction is
 * checked. One helper instance serves every test, and each test declares its own CollisionData.
 */
using System;
using GardaVo;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The narrow phase the octree's queries rest on: bullet and sight rays, push-out, box
    /// overlap and visibility.
    /// </summary>
    public class CollisionTests
    {
        private readonly BDECollisionHelper helper = new BDECollisionHelper();
        /// <summary>
        /// A cube of half-extent 10 turned 45 degrees reaches about 14.142 along a world axis.
        /// Several expected depths are built from this value.
        /// </summary>
        private static readonly float Diagonal = 10 * (float)Math.Sqrt(2);

        [Fact]
        public void RayHitsRotatedBoxAtWorldDistanceAndMissesBeside()
        {
            // A cube turned 45 degrees about Y reaches |x| + |z| = 10 * sqrt(2).
            BDEObjectOrientedBoundingBox box = new BDEObjectOrientedBoundingBox(Vector3.Zero, new Vector3(10),
                Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver4));
            // An unnormalised direction, as the enemy's sight ray has; the depth is still in world units.
            Ray ray = new Ray(new Vector3(4, 0, 100), new Vector3(0, 0, -5));
            CollisionData data;

            // The hit point at x = 4 satisfies 4 + z = 14.142, so z is about 10.142. Depth is
            // therefore 100 - 10.142, about 89.858. Walking that far along the normalised
            // direction must land on that point, and the normal must point along (1, 0, 1) / sqrt
            // 2.
            Assert.True(helper.GetIntersection(ref ray, ref box, out data));
            Assert.Equal(100 - (Diagonal - 4), data.Depth, 3);
            Assert.Equal(new Vector3(4, 0, Diagonal - 4), ray.Position + Vector3.Normalize(ray.Direction) * data.Depth);
            Assert.Equal(0.7071f, Vector3.Normalize(data.Normal).X, 3);
            Assert.Equal(0.7071f, Vector3.Normalize(data.Normal).Z, 3);

            // A ray at x = 15 passes outside the 14.142 reach. A ray aimed along +Z starts beyond
            // the box and moves away from it, so both must miss.
            Ray beside = new Ray(new Vector3(15, 0, 100), Vector3.Forward);
            Ray away = new Ray(new Vector3(4, 0, 100), Vector3.Backward);
            Assert.False(helper.GetIntersection(ref beside, ref box, out data));
            Assert.False(helper.GetIntersection(ref away, ref box, out data));
        }

        [Fact]
        public void SpherePushedOutOfBoxByPenetrationDepth()
        {
            BoundingBox box = new BoundingBox(new Vector3(-10), new Vector3(10));
            BoundingSphere above = new BoundingSphere(new Vector3(0, 12, 0), 5);
            BoundingSphere sunk = new BoundingSphere(new Vector3(3, 8, 0), 5);
            CollisionData data;

            // The sphere's lowest point is at 12 - 5 = 7, which is 3 below the top face at y = 10.
            // The expected contact point is the top-face point directly under the centre.
            Assert.True(helper.GetIntersection(ref above, ref box, out data));
            Assert.Equal(Vector3.Up, Vector3.Normalize(data.Normal));
            Assert.Equal(3, data.Depth, 4);
            Assert.Equal(new Vector3(0, 10, 0), data.Location);

            // A centre inside the box leaves through the nearest face.
            Assert.True(helper.GetIntersection(ref sunk, ref box, out data));
            // The centre (3, 8) is 2 from the top face and 7 from the +X face, so the top wins.
            // The depth is that gap of 2 plus the radius of 5, giving 7.
            Assert.Equal(Vector3.Up, Vector3.Normalize(data.Normal));
            Assert.Equal(7, data.Depth, 4);
        }

        [Fact]
        public void RotatedBoxesOverlapDecidedByEdgeAxes()
        {
            // Two ridges cross at right angles: only the edge-crossing axis X separates them, at
            // 2 * 10 * sqrt(2) apart.
            BDEObjectOrientedBoundingBox a = new BDEObjectOrientedBoundingBox(Vector3.Zero, new Vector3(10),
                Quaternion.CreateFromAxisAngle(Vector3.Backward, MathHelper.PiOver4));
            BDEObjectOrientedBoundingBox b = new BDEObjectOrientedBoundingBox(new Vector3(27, 0, 0), new Vector3(10),
                Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver4));
            CollisionData data;

            Assert.True(helper.GetIntersection(ref a, ref b, true, out data));
            // Along X each ridge reaches 14.142, so together they span 28.284 against centres 27
            // apart. That leaves an overlap of about 1.284, and the normal points from a toward b.
            Assert.Equal(2 * Diagonal - 27, data.Depth, 3);
            Assert.Equal(1, Vector3.Normalize(data.Normal).X, 3);

            // At 30 apart the 28.284 span no longer closes the gap.
            b.Center.X = 30;
            Assert.False(helper.GetIntersection(ref a, ref b, true, out data));
        }

        [Fact]
        public void WhollyInsideSetsContains()
        {
            BoundingBox box = new BoundingBox(new Vector3(-10), new Vector3(10));
            BoundingSphere small = new BoundingSphere(Vector3.Zero, 2);
            // A half-extent of 20 turned 0.3 radians still encloses the corners of the ±10 box, so
            // Contains must be set. The small sphere sits wholly inside the box in the same way.
            BDEObjectOrientedBoundingBox turned = new BDEObjectOrientedBoundingBox(Vector3.Zero, new Vector3(20),
                Quaternion.CreateFromAxisAngle(Vector3.Up, 0.3f));
            BoundingBox straddling = new BoundingBox(new Vector3(15), new Vector3(30));
            CollisionData data;

            Assert.True(helper.GetIntersection(ref small, ref box, out data));
            Assert.True(data.Contains);
            Assert.True(helper.GetIntersection(ref box, ref turned, false, out data));
            Assert.True(data.Contains);
            // The straddling box runs out to 30 on every axis, past the turned box's reach, so it
            // only overlaps.
            Assert.True(helper.GetIntersection(ref straddling, ref turned, false, out data));
            Assert.False(data.Contains);
        }

        [Fact]
        public void FrustumSeesOnlyWhatIsInFront()
        {
            BoundingFrustum frustum = new BoundingFrustum(Matrix.CreateLookAt(Vector3.Zero, Vector3.Forward, Vector3.Up)
                * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1, 1, 100));
            BoundingSphere ahead = new BoundingSphere(new Vector3(0, 0, -50), 1);
            BoundingSphere behind = new BoundingSphere(new Vector3(0, 0, 50), 1);
            // At depth 10 a 90-degree view with aspect 1 is only 10 wide on each side, so a box
            // near x = 60 lies outside it.
            BoundingBox aside = new BoundingBox(new Vector3(59, -1, -11), new Vector3(61, 1, -9));
            BDEObjectOrientedBoundingBox behindLong = new BDEObjectOrientedBoundingBox(new Vector3(0, 0, 10), new Vector3(1, 1, 20),
                Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2));
            CollisionData data;

            // The sphere and the axis-aligned box go through GetIntersectionNew, while the
            // oriented box uses GetIntersection.
            Assert.True(helper.GetIntersectionNew(ref frustum, ref ahead, out data));
            Assert.False(helper.GetIntersectionNew(ref frustum, ref behind, out data));
            Assert.False(helper.GetIntersectionNew(ref frustum, ref aside, out data));
            // Unturned, the box behind the eye would reach forward into view; turned to lie along X
            // it stays behind.
            Assert.False(helper.GetIntersection(ref frustum, ref behindLong, out data));
        }
    }
}
