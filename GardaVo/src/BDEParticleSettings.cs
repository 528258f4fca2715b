/*
 * Holds the data for one particle system and has no behavior of its own. The defaults give 100
 * particles that live one second, white color, no velocity, gravity or rotation, size 100 from
 * start to end, and non-premultiplied blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace GardaVo
{
    public class BDEParticleSettings
    {
        public string TextureName;

        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        public float DurationRandomness = 0;

        public float EmitterVelocitySensitivity = 1;

        /// <summary>
        /// Each Min and Max pair bounds a range; with the defaults both ends are equal, so that
        /// property does not vary.
        /// </summary>
        public float MinHorizontalVelocity = 0;

        public float MaxHorizontalVelocity = 0;

        public float MinVerticalVelocity = 0;

        public float MaxVerticalVelocity = 0;

        public Vector3 Gravity = Vector3.Zero;

        public float EndVelocity = 1;

        public Color MinColor = Color.White;

        public Color MaxColor = Color.White;

        public float MinRotateSpeed = 0;

        public float MaxRotateSpeed = 0;

        public float MinStartSize = 100;

        public float MaxStartSize = 100;

        public float MinEndSize = 100;

        public float MaxEndSize = 100;

        public BlendState BlendState = BlendState.NonPremultiplied;

        public Vector3 Position = Vector3.Zero;
    }
}
