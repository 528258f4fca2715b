/*
 * Draws a textured quad through a billboard effect, with a light map passed in each draw.
 * LoadContent must run first: it takes the device, loads the effect and texture, caches the effect
 * parameters and builds the four vertices and six indices. Each frame DrawOpaque and then
 * DrawAlpha push per-billboard values into the shared effect and draw from the client-side arrays.
 * UnloadContent disposes the buffers and clears every reference.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GardaVo
{
    public class BDEBillboard
    {
        /// <summary>
        /// Vertex layout for the quad; the field order must stay Position, Normal,
        /// TextureCoordinate so the struct's memory lines up with BillboardVertexDeclaration.
        /// </summary>
        public struct BillboardElement : IVertexType
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector2 TextureCoordinate;

            public VertexDeclaration VertexDeclaration
            {
                get
                {
                    // Every instance reports the one static declaration, which is how
                    // DrawUserIndexedPrimitives learns the layout of the elements array.
                    return BDEBillboard.BillboardVertexDeclaration;
                }
            }
        }

        Effect billboardEffect;
        string textureName;
        Texture2D texture;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        /// <summary>
        /// Taken from the game's graphics device service in LoadContent; null before that and after
        /// UnloadContent.
        /// </summary>
        GraphicsDevice device;

        /// <summary>
        /// Client-side copies of the quad; both draw methods read these arrays rather than the
        /// vertex and index buffers.
        /// </summary>
        BillboardElement[] elements;
        short[] indices;

        /// <summary>
        /// Handles into billboardEffect, looked up by name once in LoadContent so drawing only sets
        /// values.
        /// </summary>
        EffectParameter PositionParam;
        EffectParameter ViewParam;
        EffectParameter ProjectionParam;
        EffectParameter BillboardWidthParam;
        EffectParameter BillboardHeightParam;
        EffectParameter TextureParam;
        EffectParameter AlphaTestDirectionParam;
        EffectParameter effectLightParameter;
        EffectParameter HalfPixel;

        /// <summary>
        /// Anchor handed to the effect on every draw; the vertex data itself carries no position.
        /// </summary>
        public Vector3 Position;
        public bool IsAlive = true;
        /// <summary>
        /// Sent to the effect as BillboardWidth and BillboardHeight; both default to 10.
        /// </summary>
        public float Width = 10;
        public float Height = 10;

        /// <summary>
        /// Offsets follow the byte sizes: a Vector3 is 12 bytes, so Normal starts at 12 and
        /// TextureCoordinate at 24, giving a 32-byte stride per vertex.
        /// </summary>
        public static readonly VertexDeclaration BillboardVertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        /// <summary>
        /// Only stores the asset name; nothing is loaded until LoadContent, so drawing before then
        /// fails.
        /// </summary>
        public BDEBillboard(string TextureName)
        {
            textureName = TextureName;
        }

        public void LoadContent(BDELevel level)
        {
            device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;
            // The effect and texture come from the level's ContentManager, which owns them; the
            // path is resolved against that manager's root directory.
            billboardEffect = level.ContentManager.Load<Effect>(@"..\GardaVo2Content\Effects\Billboard");
            PositionParam = billboardEffect.Parameters["Position"];
            ViewParam = billboardEffect.Parameters["View"];
            ProjectionParam = billboardEffect.Parameters["Projection"];
            BillboardWidthParam = billboardEffect.Parameters["BillboardWidth"];
            BillboardHeightParam = billboardEffect.Parameters["BillboardHeight"];
            TextureParam = billboardEffect.Parameters["Texture"];
            AlphaTestDirectionParam = billboardEffect.Parameters["AlphaTestDirection"];
            effectLightParameter = billboardEffect.Parameters["LightMap"];
            HalfPixel = billboardEffect.Parameters["halfPixel"];
            texture = level.ContentManager.Load<Texture2D>(textureName);
            vertexBuffer = new VertexBuffer(device, BillboardVertexDeclaration, 4 * 1, BufferUsage.WriteOnly);
            elements = new BillboardElement[4];
            
            // All four corners sit at the origin and differ only in texture coordinate, running
            // (0,0), (1,0), (1,1), (0,1) around the quad; nothing here spreads them out, so their
            // placement rests on the effect's use of the Position, width and height parameters.
            elements[0].Position = Vector3.Zero;
            elements[0].Normal = Vector3.Up;
            elements[0].TextureCoordinate = new Vector2(0, 0);
            
            elements[1].Position = Vector3.Zero;
            elements[1].Normal = Vector3.Up;
            elements[1].TextureCoordinate = new Vector2(1, 0);
            
            elements[2].Position = Vector3.Zero;
            elements[2].Normal = Vector3.Up;
            elements[2].TextureCoordinate = new Vector2(1, 1);
            
            elements[3].Position = Vector3.Zero;
            elements[3].Normal = Vector3.Up;
            elements[3].TextureCoordinate = new Vector2(0, 1);
            
            vertexBuffer.SetData(elements);
            // Two triangles sharing the 0–2 diagonal: 0,1,2 and 2,3,0, both wound the same way.
            indices = new short[6];
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 2;
            indices[4] = 3;
            indices[5] = 0;
            indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly); // MonoGame cannot size an index type on .NET 10
            indexBuffer.SetData<short>(indices);
        }

        /// <summary>
        /// Empty hook for subclasses; the base billboard keeps no per-frame state.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
        }

        /// <summary>
        /// The full setup: camera matrices from the active camera, light map and halfPixel as well
        /// as this billboard's values, with AlphaTestDirection 1, the sign that sets this pass
        /// apart from DrawAlpha's -1.
        /// </summary>
        public void DrawOpaque(GameTime gameTime, Texture2D lightMap, Vector2 halfPixel)
        {
            PositionParam.SetValue(Position);
            ViewParam.SetValue(GalnoTroGame.ActiveCamera.View);
            ProjectionParam.SetValue(GalnoTroGame.ActiveCamera.Projection);
            BillboardWidthParam.SetValue(Width);
            BillboardHeightParam.SetValue(Height);
            TextureParam.SetValue(texture);
            effectLightParameter.SetValue(lightMap);
            HalfPixel.SetValue(halfPixel);
            AlphaTestDirectionParam.SetValue(1f);

            // Apply must follow every SetValue so the device picks up this billboard's values;
            // only the first pass of the first technique is used.
            billboardEffect.Techniques[0].Passes[0].Apply();
            // Two triangles from four vertices, read straight from the arrays with vertex and
            // index offsets of 0.
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, elements, 0, 4, indices, 0, 2);
        }

        public void DrawAlpha(GameTime gameTime, Texture2D lightMap, Vector2 halfPixel)
        {
            // The billboards share one effect, so each sets its own position, size and texture
            // again; the camera and light map stay as DrawOpaque left them.
            PositionParam.SetValue(Position);
            BillboardWidthParam.SetValue(Width);
            BillboardHeightParam.SetValue(Height);
            TextureParam.SetValue(texture);
            AlphaTestDirectionParam.SetValue(-1f);

            billboardEffect.Techniques[0].Passes[0].Apply();
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, elements, 0, 4, indices, 0, 2);
        }
        /// <summary>
        /// The buffers made here are disposed; the effect and texture belong to the level's
        /// ContentManager and are only dropped. Any draw after this throws NullReferenceException.
        /// </summary>
        public void UnloadContent()
        {
            vertexBuffer.Dispose();
            indexBuffer.Dispose();
            billboardEffect = null;
            texture = null;
            vertexBuffer = null;
            indexBuffer = null;
            device = null;
            elements = null;
            indices = null;
            PositionParam = null;
            ViewParam = null;
            ProjectionParam = null;
            BillboardWidthParam = null;
            BillboardHeightParam = null;
            TextureParam = null;
            AlphaTestDirectionParam = null;
            effectLightParameter = null;
            HalfPixel = null;
        }
    }
}
