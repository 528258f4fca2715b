#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// An oriented box: its centre, half extent along each local axis and orientation.
    /// SKELETON, to be completed.
    /// </summary>
    public struct BDEObjectOrientedBoundingBox
    {
        public Vector3 Center;
        public Vector3 HalfExtent;
        public Quaternion Orientation;

        public BDEObjectOrientedBoundingBox(Vector3 center, Vector3 halfExtent, Quaternion orientation)
        {
            Center = center;
            HalfExtent = halfExtent;
            Orientation = orientation;
        }

        public Vector3[] GetCorners(Vector3[] corners) { throw new NotImplementedException(); }

        public static BDEObjectOrientedBoundingBox CreateFromBoundingBox(BoundingBox box)
        {
            return new BDEObjectOrientedBoundingBox((box.Min + box.Max) * 0.5f, (box.Max - box.Min) * 0.5f, Quaternion.Identity);
        }
    }
}
