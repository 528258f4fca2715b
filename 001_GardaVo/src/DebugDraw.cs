#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Draws debug lines and wire boxes. SKELETON, to be completed.
    /// </summary>
    public class DebugDraw
    {
        public DebugDraw(GraphicsDevice device) { }

        public void Begin(Matrix view, Matrix projection) { throw new NotImplementedException(); }
        public void End() { throw new NotImplementedException(); }
        public void DrawWireBox(BoundingBox box, Color color) { throw new NotImplementedException(); }
        public void DrawLine(Vector3 start, Vector3 end, Color color) { throw new NotImplementedException(); }
    }
}
