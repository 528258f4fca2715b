/*
 * Defines the vertex layout for particle quads; the struct fields and the declaration below
 * describe the same 36-byte record, which the shader reads through the listed usages.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GardaVo
{
    struct BDEParticleVertex
    {
        /// <summary>
        /// The Short2 corner takes 4 bytes, each Vector3 takes 12, the packed Color 4 and the float
        /// 4, for 36 bytes, the same as nine floats.
        /// </summary>
        public const int SizeInBytes = 9 * sizeof(float);

        public Microsoft.Xna.Framework.Graphics.PackedVector.Short2 Corner;
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// Offsets follow the field order: 0, 4, 16, 28 and 32. Velocity reaches the shader as a
        /// Normal and Time as a texture coordinate.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Short2,
                                    VertexElementUsage.Position, 0),

            new VertexElement(sizeof(float), VertexElementFormat.Vector3,
                                       VertexElementUsage.Position, 1),

            new VertexElement(16, VertexElementFormat.Vector3,
                                    VertexElementUsage.Normal, 0),

            new VertexElement(sizeof(float) * 7, VertexElementFormat.Color,
                                     VertexElementUsage.Color, 0),

            new VertexElement(32, VertexElementFormat.Single,
                                      VertexElementUsage.TextureCoordinate, 0)
        );
    }
}
