/*
 * AddParticle writes a particle into the slot at firstFree. Draw sends the not-yet-uploaded range
 * to the dynamic vertex buffer and draws the active range. Update ages out particles from
 * firstActive and, three draws later, hands their slots back at firstRetired. Subclasses emit
 * particles by overriding CreateMoreParticles, which Update calls last. Without buffers (before
 * LoadContent or after UnloadContent), particles are still added and still expire, but Draw does
 * nothing.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A GPU particle system: particles live in a circular buffer of quads and the effect animates
    /// them from their start time, so the CPU only adds and retires them. The buffer runs
    /// retired -> active -> new (not yet uploaded) -> free. Settings are read live, apart from
    /// MaxParticles, which is fixed once the buffer exists.
    /// </summary>
    public class BDEParticle : BDELevelObject
    {
        protected BDEParticleSettings settings = new BDEParticleSettings();

        private BDEParticleVertex[] particles;
        private DynamicVertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private Effect effect;
        private Texture2D texture;

        /// <summary>
        /// Ring indices, counted in slots of four vertices. Going round the ring they come in the
        /// order firstRetired, firstActive, firstNew, firstFree. Free slots run from firstFree up
        /// to firstRetired, and equal indices mean an empty range.
        /// </summary>
        private int firstActiveParticle, firstNewParticle, firstFreeParticle, firstRetiredParticle;
        /// <summary>
        /// Seconds since the active range last ran empty. Each particle stores this value as its
        /// birth time.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// Draws since the retired range last ran empty. Each retired particle stores this value in
        /// its Time.
        /// </summary>
        private int drawCounter;

        private static readonly Random random = new Random();

        public BDEParticle() { }

        public BDEParticleSettings Settings { get { return settings; } }

        /// <summary>
        /// Particles added and not yet retired.
        /// </summary>
        internal int LiveParticles
        {
            // Example: MaxParticles 8, firstActive 6, firstFree 2 gives (2 - 6 + 8) % 8 = 4.
            // Adding MaxParticles before the modulo keeps a wrapped difference positive. Retired
            // slots still waiting to be freed are not counted.
            get { return particles == null ? 0 : (firstFreeParticle - firstActiveParticle + settings.MaxParticles) % settings.MaxParticles; }
        }

        private void CreateParticles()
        {
            if (particles != null)
                return;
            // Corners are written only here, and AddParticle never touches them, so they hold for
            // a slot's whole life.
            particles = new BDEParticleVertex[settings.MaxParticles * 4];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                particles[i * 4 + 0].Corner = new Short2(-1, -1);
                particles[i * 4 + 1].Corner = new Short2(1, -1);
                particles[i * 4 + 2].Corner = new Short2(1, 1);
                particles[i * 4 + 3].Corner = new Short2(-1, 1);
            }
        }

        /// <summary>
        /// Loads the texture and effect through the level and builds the buffers; a second call
        /// does nothing.
        /// </summary>
        public void LoadContent(BDELevel level)
        {
            if (vertexBuffer != null)
                return;
            CreateParticles();
            GraphicsDevice device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;
            texture = level.ContentManager.Load<Texture2D>(settings.TextureName);
            effect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\ParticleEffect");

            vertexBuffer = new DynamicVertexBuffer(device, BDEParticleVertex.VertexDeclaration, settings.MaxParticles * 4, BufferUsage.WriteOnly);
            // Each slot gets two triangles, (0,1,2) and (0,2,3), over its four vertices. Vertex
            // numbers are 16-bit, which holds for MaxParticles up to 16384.
            ushort[] indices = new ushort[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);
                indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                indices[i * 6 + 5] = (ushort)(i * 4 + 3);
            }
            indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
            // Everything already added is uploaded again on the next draw.
            firstNewParticle = firstActiveParticle;
        }

        public void Initialize() { }

        /// <summary>
        /// The vertex array and the ring indices survive, so a later LoadContent rebuilds the
        /// buffers and uploads the particles still alive.
        /// </summary>
        public void UnloadContent()
        {
            if (vertexBuffer != null)
                vertexBuffer.Dispose();
            if (indexBuffer != null)
                indexBuffer.Dispose();
            vertexBuffer = null;
            indexBuffer = null;
            effect = null;
            texture = null;
        }

        /// <summary>
        /// Advances time, retires particles older than Duration, frees those the GPU is done with,
        /// then asks for more.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            CreateParticles();
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            float duration = (float)settings.Duration.TotalSeconds;
            // Particles are added in birth order, and time only grows between resets. The loop can
            // therefore stop at the first particle still younger than Duration.
            while (firstActiveParticle != firstFreeParticle)
            {
                if (currentTime - particles[firstActiveParticle * 4].Time < duration)
                    break;
                // A retired particle keeps the draw count at which it retired in its Time; one
                // never uploaded is skipped by the upload too.
                particles[firstActiveParticle * 4].Time = drawCounter;
                if (firstNewParticle == firstActiveParticle)
                    firstNewParticle = (firstNewParticle + 1) % settings.MaxParticles;
                firstActiveParticle = (firstActiveParticle + 1) % settings.MaxParticles;
            }

            // Retired slots are reused only after a few draws, when the GPU no longer reads them;
            // without buffers nothing reads them.
            while (firstRetiredParticle != firstActiveParticle)
            {
                // This wait is what makes the NoOverwrite uploads in Draw valid, because a slot is
                // rewritten only after three draws have passed since it retired. Example: a slot
                // retired at drawCounter 10 is freed once drawCounter reaches 13.
                if (vertexBuffer != null && drawCounter - (int)particles[firstRetiredParticle * 4].Time < 3)
                    break;
                firstRetiredParticle = (firstRetiredParticle + 1) % settings.MaxParticles;
            }

            // Once nothing is left to compare against, these counters restart at zero, which keeps
            // the values stored in the float Time small.
            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;

            CreateMoreParticles(gameTime);
        }

        public virtual void CreateMoreParticles(GameTime gameTime) { }

        /// <summary>
        /// Adds one particle; nothing happens when the buffer is full.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            CreateParticles();
            // firstFree may not catch up with firstRetired, so the ring holds at most MaxParticles
            // - 1 particles. With MaxParticles 4, a fourth add is dropped.
            int nextFreeParticle = (firstFreeParticle + 1) % settings.MaxParticles;
            if (nextFreeParticle == firstRetiredParticle)
                return;

            // Example: with MinHorizontalVelocity 0, MaxHorizontalVelocity 2 and a random draw of
            // 0.5, a speed of 1 is added along the random XZ angle.
            velocity *= settings.EmitterVelocitySensitivity;
            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            // Next(255) yields 0 to 254. All four corners share the same four bytes, so each
            // particle carries one random set.
            Color randomValues = new Color((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));
            for (int i = 0; i < 4; i++)
            {
                particles[firstFreeParticle * 4 + i].Position = position;
                particles[firstFreeParticle * 4 + i].Velocity = velocity;
                particles[firstFreeParticle * 4 + i].Random = randomValues;
                particles[firstFreeParticle * 4 + i].Time = currentTime;
            }
            firstFreeParticle = nextFreeParticle;
        }

        /// <summary>
        /// Uploads new particles and draws the active ones, lit by the light map.
        /// </summary>
        public void Draw(GameTime gameTime, Texture2D lightMap)
        {
            if (vertexBuffer == null)
                return;
            GraphicsDevice device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;

            // Only slots from firstNew to firstFree are sent. When that range wraps past the end,
            // it takes two SetData calls, the second starting from slot 0. Buffer offsets are in
            // bytes (slot × 4 × stride), while array offsets are in vertices (slot × 4).
            if (firstNewParticle != firstFreeParticle)
            {
                int stride = BDEParticleVertex.SizeInBytes;
                if (firstNewParticle < firstFreeParticle)
                    vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4, (firstFreeParticle - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
                else
                {
                    vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4, (settings.MaxParticles - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
                    if (firstFreeParticle > 0)
                        vertexBuffer.SetData(0, particles, 0, firstFreeParticle * 4, stride, SetDataOptions.NoOverwrite);
                }
                firstNewParticle = firstFreeParticle;
            }

            if (firstActiveParticle != firstFreeParticle)
            {
                EffectParameterCollection p = effect.Parameters;
                p["View"].SetValue(GalnoTroGame.ActiveCamera.View);
                p["Projection"].SetValue(GalnoTroGame.ActiveCamera.Projection);
                p["ViewportScale"].SetValue(new Vector2(0.5f / device.Viewport.AspectRatio, -0.5f));
                p["CurrentTime"].SetValue(currentTime);
                p["Duration"].SetValue((float)settings.Duration.TotalSeconds);
                p["DurationRandomness"].SetValue(settings.DurationRandomness);
                p["Gravity"].SetValue(settings.Gravity);
                p["EndVelocity"].SetValue(settings.EndVelocity);
                p["MinColor"].SetValue(settings.MinColor.ToVector4());
                p["MaxColor"].SetValue(settings.MaxColor.ToVector4());
                p["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
                p["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
                p["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
                p["Texture"].SetValue(texture);
                p["LightMap"].SetValue(lightMap);
                // lightMap must be non-null whenever particles are active, because its size is
                // read here.
                p["halfPixel"].SetValue(new Vector2(0.5f / lightMap.Width, 0.5f / lightMap.Height));
                effect.CurrentTechnique = effect.Techniques["Particles"];

                device.BlendState = settings.BlendState;
                // Particles are tested against the scene's depth but do not write it. Depth is
                // reset to Default afterwards, while the blend state is left as set.
                device.DepthStencilState = DepthStencilState.DepthRead;
                device.SetVertexBuffer(vertexBuffer);
                device.Indices = indexBuffer;
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // Each slot is six indices and two triangles. The active range is split in two
                    // when it wraps; for example, with MaxParticles 8, active 6 and free 2, slots
                    // 6-7 are drawn, then 0-1.
                    if (firstActiveParticle < firstFreeParticle)
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6, (firstFreeParticle - firstActiveParticle) * 2);
                    else
                    {
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6, (settings.MaxParticles - firstActiveParticle) * 2);
                        if (firstFreeParticle > 0)
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, firstFreeParticle * 2);
                    }
                }
                device.DepthStencilState = DepthStencilState.Default;
            }
            // The count rises on every draw that has buffers, even when nothing is active, so
            // retired slots keep ageing toward release.
            drawCounter++;
        }
    }
}
