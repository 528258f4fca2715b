/*
 * Line endpoints are gathered in pairs in a growing array and sent in a single DrawUserPrimitives
 * call from End, through a BasicEffect using the view and projection given to Begin. Begin must
 * come first each frame because it resets the count; End clears the count again after drawing.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Draws debug lines and wire boxes. Lines gathered between Begin and End are drawn in End
    /// as one line list.
    /// </summary>
    public class DebugDraw
    {
        private readonly GraphicsDevice device;
        private readonly BasicEffect effect;
        private VertexPositionColor[] vertices = new VertexPositionColor[256];
        private int count;
        /// <summary>
        /// A scratch array reused by DrawWireBox, so no corner array is allocated per box.
        /// </summary>
        private readonly Vector3[] corners = new Vector3[8];

        public DebugDraw(GraphicsDevice device)
        {
            this.device = device;
            effect = new BasicEffect(device) { VertexColorEnabled = true };
        }

        public void Begin(Matrix view, Matrix projection)
        {
            effect.View = view;
            effect.Projection = projection;
            count = 0;
        }

        public void End()
        {
            if (count == 0)
            {
                return;
            }
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, count / 2);
            count = 0;
        }

        public void DrawWireBox(BoundingBox box, Color color)
        {
            // Corners 0-3 are the front face and 4-7 the back face, each in order round the face.
            box.GetCorners(corners);
            // Each pass draws one front edge, the matching back edge and the edge joining them,
            // giving 12 edges in all.
            for (int i = 0; i < 4; i++)
            {
                DrawLine(corners[i], corners[(i + 1) % 4], color);
                DrawLine(corners[i + 4], corners[(i + 1) % 4 + 4], color);
                DrawLine(corners[i], corners[i + 4], color);
            }
        }

        public void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            if (count + 2 > vertices.Length)
            {
                // The length starts even and count always advances by two, so doubling always
                // leaves room for both vertices.
                Array.Resize(ref vertices, vertices.Length * 2);
            }
            vertices[count++] = new VertexPositionColor(start, color);
            vertices[count++] = new VertexPositionColor(end, color);
        }
    }
}
