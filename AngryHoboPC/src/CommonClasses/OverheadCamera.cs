/*
 * Overhead follow camera for a pawn. Each update it looks down at the pawn from a world-space
 * offset, and moves toward a point straight above when level geometry blocks the view. At most
 * every half second, a narrow frustum built from the normal view is tested against the level. The
 * result steers a gradual lerp of the current offset between the angled and overhead positions.
 * Shake adds a sideways sine wobble for half a second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using GardaVo;

namespace AngryHoboPC.CommonClasses
{
    class OverheadCamera : BDECamera
    {
        BDEPawn _player;
        Vector3 _headOffset;
        Vector3 _panOffset;
        /// <summary>
        /// Reused every update; only its Matrix is replaced.
        /// </summary>
        BoundingFrustum cameraFrustum = new BoundingFrustum(Matrix.Identity);
        BDELevel _currentLevel;
        Vector3 _currentOffset;

        float panNearPlane = 0.1f;
        float panFarPlane = 20f;
        float panRate = .01f;
        Vector3 tempOffset;

        List<BDECollisionResult> res;

        Matrix collisionProj;
        TimeSpan lastCameraCheck;

        bool Collided = false;

        bool shake = false;
        TimeSpan shakeTime;

        public OverheadCamera(BDEPawn player, BDELevel level)
        {
            _player = player;
            _headOffset = new Vector3(0, 80, -80);
            _panOffset = new Vector3(0, 80, 0);
            _currentOffset = _headOffset;
            _currentLevel = level;

            Orientation = Matrix.Identity;
            FieldOfView = (float)Math.PI / 3.0f;
            FarPlane = 300.0f;
            NearPlane = 10.0f;
            SetCamerasProjectionMatrix(GalnoTroGame.AspectRatio);

            res = new List<BDECollisionResult>(300);

            // Narrow test projection: a fifth of the view angle, reaching from 0.1 to 10 units.
            collisionProj = Matrix.CreatePerspectiveFieldOfView(FieldOfView / 5f, GalnoTroGame.AspectRatio,
                                                                panNearPlane, panFarPlane - 10f);

        }

        public override void Update(GameTime gameTime)
        {
            if (_currentLevel == null || !_currentLevel.Loaded)
                return;

            // The blocking test always uses the normal head offset, so the camera swings back once
            // that line of sight clears.
            CreateView(_headOffset);

            cameraFrustum.Matrix = View * collisionProj;


            // lastCameraCheck starts at zero, so the first test waits until half a second of game
            // time has passed.
            if ((lastCameraCheck.TotalSeconds + 0.5) < gameTime.TotalGameTime.TotalSeconds)
            {
                if (Collides(cameraFrustum))
                {
                    Collided = true;
                    lastCameraCheck = gameTime.TotalGameTime;
                }
                else
                {
                    Collided = false;
                    lastCameraCheck = gameTime.TotalGameTime;
                }
            }

            if (Collided)
            {
                // Moves 1% of the remaining gap per update; from (0,80,-80) toward (0,80,0), Z
                // goes -80, -79.2, -78.408 and so on.
                _currentOffset = Vector3.Lerp(_currentOffset, _panOffset, panRate);
                
            }
            else
            {
                _currentOffset = Vector3.Lerp(_currentOffset, _headOffset, panRate);

            }

            CreateView(_currentOffset);


            if (shake)
            {
                double totalMs = gameTime.TotalGameTime.TotalMilliseconds - shakeTime.TotalMilliseconds;

                // Shaking ends once 500 ms have passed since Shake, but this last frame still
                // applies the wobble.
                if (totalMs > 500)
                    shake = false;

                float shakeX = (float)Math.Sin(totalMs * 4);
                // Added after the view is built, so the wobble reaches the screen through the next
                // update's lerp.
                _currentOffset = _currentOffset + new Vector3((shakeX) * 1f, 0, 0);
            }
            
        }

        private void CreateView(Vector3 offset)
        {
            // The target uses the pawn's X and Z at a fixed height of 10, ignoring the pawn's own
            // height.
            Position = new Vector3(_player.Position.X, 10f, _player.Position.Z);
            Orientation = _player.Orientation;

            Vector3 camForward = Vector3.Transform(new Vector3(0, -1, 0), Orientation);

            Vector3 target = Position;
            // The offset is added in world space, not rotated by the pawn's orientation, so the
            // camera does not swing round when the pawn turns.
            Vector3 cameraPos = Position + offset;

            // Vector3.Backward (+Z) serves as the up direction for the downward look.
            View = Matrix.CreateLookAt(cameraPos, target, Vector3.Backward);
        }

        private bool Collides(BoundingFrustum frus)
        {
            _currentLevel.CheckForCollisions(BoundingType.Frustum, frus, ref res);

            int collisions = 0;

            if (res == null)
                return false;

            foreach (BDECollisionResult bc in res)
            {
                // Only corporeal objects that are not actors count, so actors such as projectiles
                // never trigger the pan.
                if (bc.CollisionObject.Corporeal && !(bc.CollisionObject is BDEActor))
                    collisions++;
            }

            return collisions > 0;
        }

        public void Shake(GameTime gametime)
        {
            // Calls made while a shake is running are ignored rather than restarting its timer.
            if (shake == true) return;

            shake = true;
            shakeTime = gametime.TotalGameTime;
        }

    }
}
