#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// View, projection and frustum of the active camera. SKELETON, to be completed.
    /// </summary>
    public class BDECamera : BDELevelObject
    {
        public float NearPlane = 1;
        public float FarPlane = 1000;
        public float FieldOfView = MathHelper.PiOver4;

        private Matrix orientation = Matrix.Identity;

        public BDECamera() { }

        public override Matrix Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Matrix ViewProjection { get; private set; }
        public BoundingFrustum Frustum { get; private set; }

        public virtual void Update(GameTime gameTime) { }
        public void SetCamerasProjectionMatrix(float aspectRatio) { throw new NotImplementedException(); }
        public void UpdateValues() { throw new NotImplementedException(); }
    }
}
