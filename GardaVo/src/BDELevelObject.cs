using System;
using Microsoft.Xna.Framework;

namespace GardaVo
{
    /// <summary>
    /// Handlers receive the level object whose position changed.
    /// </summary>
    public delegate void PositionChangedEventHandler(BDELevelObject levelObject);

    /// <summary>
    /// Everything placed in a level: identity, name, transform, alive and corporeal flags, the
    /// level it belongs to and the kind of bounding volume it is tested with.
    /// </summary>
    public class BDELevelObject
    {
        /// <summary>
        /// The five shapes the octree tests, and None for an object given no shape of its own.
        /// </summary>
        public enum BoundingType
        {
            Sphere,
            AxisAlignedBox,
            ObjectAlignedBox,
            Ray,
            Frustum,
            None = Ray,
        }

        private readonly Guid identifier = Guid.NewGuid();
        private Vector3 position;

        public event PositionChangedEventHandler PositionOnChange;

        public BoundingType boundingType;
        public string Name = "";
        public BDELevel Level;
        public bool IsAlive = true;
        public bool Corporeal = true;
        public float Yaw, Pitch, Roll;
        public float InitialYaw, InitialPitch, InitialRoll;

        public BDELevelObject()
        {
        }

        public BDELevelObject(BoundingType type)
        {
            boundingType = type;
        }

        public Guid Identifier
        {
            get { return identifier; }
        }

        /// <summary>
        /// Setting it tells every subscriber, so the octree can place the object again.
        /// </summary>
        public virtual Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                if (PositionOnChange != null)
                    PositionOnChange(this);
            }
        }

        /// <summary>
        /// The facing from Yaw, Pitch and Roll, without the model's Initial correction.
        /// </summary>
        public virtual Matrix Orientation
        {
            get { return Matrix.CreateRotationY(Yaw) * Matrix.CreateRotationZ(Pitch) * Matrix.CreateRotationX(Roll); }
            set { }
        }

        public void ClearPositionSubscribers()
        {
            PositionOnChange = null;
        }

        public virtual BoundingBox GetAABoundingBox(Vector3 atPosition)
        {
            return new BoundingBox(atPosition, atPosition);
        }

        public virtual BoundingSphere GetBoundingSphere(Vector3 atPosition)
        {
            return new BoundingSphere(atPosition, 0);
        }

        public virtual BDEObjectOrientedBoundingBox GetOOBoundingBox(Vector3 atPosition)
        {
            return new BDEObjectOrientedBoundingBox(atPosition, Vector3.Zero, Quaternion.Identity);
        }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
        }
    }
}
