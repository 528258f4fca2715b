#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// An oriented box: its centre, half extent along each local axis and orientation.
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

        /// <summary>
        /// Fills the eight-element array with the world corners and returns it.
        /// </summary>
        public Vector3[] GetCorners(Vector3[] corners)
        {
            for (int i = 0; i < 8; i++)
            {
                Vector3 sign = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
                corners[i] = Center + Vector3.Transform(sign * HalfExtent, Orientation);
            }
            return corners;
        }

        public static BDEObjectOrientedBoundingBox CreateFromBoundingBox(BoundingBox box)
        {
            return new BDEObjectOrientedBoundingBox((box.Min + box.Max) * 0.5f, (box.Max - box.Min) * 0.5f, Quaternion.Identity);
        }
    }
}
