#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// View, projection and frustum of the active camera. Setting View or Projection recomputes
    /// ViewProjection and Frustum, so subclasses need only assign the view.
    /// </summary>
    public class BDECamera : BDELevelObject
    {
        public float NearPlane = 1;
        public float FarPlane = 1000;
        public float FieldOfView = MathHelper.PiOver4;

        private Matrix orientation = Matrix.Identity;
        private Matrix view = Matrix.Identity;
        private Matrix projection;
        private readonly BoundingFrustum frustum = new BoundingFrustum(Matrix.Identity);

        /// <summary>
        /// Uses the game's aspect ratio; before it is known (0) the frustum is NaN until a real
        /// projection is set.
        /// </summary>
        public BDECamera()
        {
            SetCamerasProjectionMatrix(GalnoTroGame.AspectRatio);
        }

        public override Matrix Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public Matrix View
        {
            get { return view; }
            set { view = value; UpdateValues(); }
        }

        public Matrix Projection
        {
            get { return projection; }
            set { projection = value; UpdateValues(); }
        }

        public Matrix ViewProjection { get; private set; }
        public BoundingFrustum Frustum { get { return frustum; } }

        public virtual void Update(GameTime gameTime) { }

        public void SetCamerasProjectionMatrix(float aspectRatio)
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, aspectRatio, NearPlane, FarPlane);
        }

        /// <summary>
        /// Recomputes ViewProjection and the frustum from View and Projection.
        /// </summary>
        public void UpdateValues()
        {
            ViewProjection = view * projection;
            frustum.Matrix = ViewProjection;
        }
    }
}
