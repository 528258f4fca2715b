#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace GardaVo
{

    /// <summary>
    /// This component shows the implementation of a deferred dynamic lighting engine, which
    /// can handle a large number of lights at once.
    /// </summary>
    class BDEDeferredRender
    {
        #region Member Variables
        /// <summary>
        /// Our bounding frustum object, which will be updated every frame according to the 
        /// active camera. We use this to check to see if we should render objects.
        /// </summary>
        BoundingFrustum cameraFrustum;

        /// <summary>
        /// An octree which will store all objects within this level
        /// </summary>
        BDEOctree octree;
        
        /// <summary>
        /// A list of the visible objects we've found, from within the level
        /// </summary>
        List<BDEPawn> visibleResultList;

        /// <summary>
        /// A reference to all the lights in the current scene
        /// </summary>
        List<BDELight> lights;

        /// <summary>
        /// Reference to the graphics device we'll use for rendering.
        /// </summary>
        GraphicsDevice device;

        /// <summary>
        /// A NULL quad that we will use to draw our effects across the screen
        /// </summary>
        VertexPositionTexture[] renderQuadVerts;
        short[] renderQuadIB;

        /// <summary>
        /// A structure which inherits from IDrawableComponent, which we'll use to 
        /// draw lines
        /// </summary>
        public DebugDraw debugDraw;

        /// <summary>
        /// Our render targets used for our GBuffer and the light
        /// </summary>
        RenderTarget2D colorRT;
        RenderTarget2D normalRT;
        RenderTarget2D depthRT;
        RenderTarget2D lightRT;

        /// <summary>
        /// Our full scene RT
        /// </summary>
        RenderTarget2D fullScene;
        
        /// <summary>
        /// Two Bloom Render Targets
        /// </summary>
        RenderTarget2D bloomTarget1;
        RenderTarget2D bloomTarget2;

        /// <summary>
        /// A Half Pixel we'll use to help sample our texture accurately
        /// </summary>
        Vector2 halfPixel;

        #region Effect Members
        /// <summary>
        /// Just an effect that will clear our light RT
        /// </summary>
        Effect clearLightEffect;

        /// <summary>
        /// And effect which will restore the depth buffer back into the main
        /// target and back into the graphics card for use in our z value comparison
        /// </summary>
        Effect restoreDepthEffect;
        EffectParameter restoreDepthParamTexture;
        EffectParameter restoreDepthHalfPixel;

        /// <summary>
        /// Effect Params for the Bloom system
        /// </summary>
        EffectParameter BloomThreshold;
        EffectParameter BloomIntensity;
        EffectParameter BaseIntensity;
        EffectParameter BloomSaturation;
        EffectParameter BaseSaturation;
        EffectParameter SampleWeights;
        EffectParameter SampleOffsets;

        /// <summary>
        /// Our settings for the bloom effect
        /// </summary>
        public BDEBloomSettings BloomSettings;

        /// <summary>
        /// Booleans we'll use to determine whether or not to render an effect.  These should be 
        /// turned on/off from outside our render manager class.
        /// </summary>
        public bool BloomEnabled;
        public bool FilmRealEnabled;
        public bool StaticEnabled;
        public bool StaticBlackAndWhite;
        #endregion

        #region PostProcessEffects
        /// <summary>
        /// An effect that will clear the contents of our G buffer
        /// </summary>
        Effect clearBufferEffect;

        /// <summary>
        /// An effect that will extract out only the bright parts of the scene
        /// </summary>
        Effect bloomExtractEffect;

        /// <summary>
        /// An effect that will combine the scene with our bloom filter
        /// </summary>
        Effect bloomCombineEffect;

        /// <summary>
        /// An effect that will render a gaussian blur on any given target based on the size
        /// that is supplied in the shader effect parameters
        /// </summary>
        Effect gaussianBlurEffect;

        /// <summary>
        /// An effect that will create film real noise on top of the current target
        /// </summary>
        Effect filmRealEffect;
        EffectParameter FilmNoiseMap;
        EffectParameter FilmSpeed;
        EffectParameter FilmScratch;
        EffectParameter FilmTimer;

        /// <summary>
        /// An effect which will draw TV static on our current target.
        /// </summary>
        Effect staticEffect;
        EffectParameter StaticNoiseIntensity;
        EffectParameter StaticScanIntensity;
        EffectParameter StaticCount;
        EffectParameter StaticMonochrome;
        EffectParameter StaticTimer;
        #endregion

        #region Model and Texture Information
        /// <summary>
        /// A Model we'll use to draw point lights
        /// </summary>
        Model sphereModel;
        Texture2D noiseTexture;

        /// <summary>
        /// A model we'll use to draw spot lights
        /// </summary>
        Model coneModel;
        #endregion

        #region Helpers
        /// <summary>
        /// Creates the 8 corner points to form the camera frustum.  We'll need this to create 
        /// an enclosing light frustum
        /// </summary>
        Vector3[] frustumCorners;

        /// <summary>
        /// A class which will do collisions for us
        /// </summary>
        BDECollisionHelper colHelper;

        /// <summary>
        /// Sprite Batch which will draw our render targets
        /// </summary>
        SpriteBatch spriteBatch;
       
        /// <summary>
        /// A set of renders which will draw into the GBuffer
        /// </summary>
        BDEDirectionalLightEffect DirectionalLightEffect = new BDEDirectionalLightEffect();
        BDEFinalCombineEffect FinalCombineEffect = new BDEFinalCombineEffect();
        BDEPointLightEffect PointLightEffect = new BDEPointLightEffect();
        BDESpotLightEffect SpotLightEffect = new BDESpotLightEffect();

        /// <summary>
        /// A list to hold all light casters for a specific frame
        /// </summary>
        List<BDEPawn> shadowCasters;

        /// <summary>
        /// A list to hold all potential shadowcasters for a particular frame
        /// </summary>
        List<BDECollisionResult> shadowCasterResults;

        /// <summary>
        /// A list which will keep track of visible objects
        /// </summary>
        List<BDECollisionResult> visibleObjects;

        /// <summary>
        /// Some booleans to keep track of what needs to be setup for our light effects.  Some parameters only 
        /// need to be set on the first go, rather than every frame
        /// </summary>
        bool SetupDLight;
        bool SetupPLight;
        bool SetupSLight;

        /// <summary>
        /// Vertex declaration holding the per-instance world matrix
        /// </summary>
        static VertexDeclaration instanceVertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
            new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3)
        );

        DynamicVertexBuffer instanceVertexBuffer;
        Matrix[] instances;

        bool UseInstancing = true;
        #endregion
        #endregion


        #region Constructor
        /// <summary>
        /// The octree and light list are kept by reference, so changes the caller makes to them
        /// show up here.
        /// </summary>
        public BDEDeferredRender(ref BDEOctree Octree, ref List<BDELight> Lights)
        {
            cameraFrustum = new BoundingFrustum(Matrix.Identity);
            octree = Octree;
            lights = Lights;
            visibleResultList = new List<BDEPawn>();
            shadowCasters = new List<BDEPawn>();
            device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;
            debugDraw = new DebugDraw(device);

            // The positions start at zero and are filled in by RenderQuad before every draw. Only
            // the texture coordinates are fixed.
            renderQuadVerts = new VertexPositionTexture[]
			{
				new VertexPositionTexture(new Vector3(0,0,0), new Vector2(1,1)),
				new VertexPositionTexture(new Vector3(0,0,0), new Vector2(0,1)),
				new VertexPositionTexture(new Vector3(0,0,0), new Vector2(0,0)),
				new VertexPositionTexture(new Vector3(0,0,0), new Vector2(1,0))
			};

            renderQuadIB = new short[]
			{
				0,1,2,
				2,3,0
			};

            /// initialize our frustum points
            this.frustumCorners = new Vector3[8];

            /// Initialize our list which will hold our shadow casters
            this.shadowCasterResults = new List<BDECollisionResult>(300);
            this.visibleObjects = new List<BDECollisionResult>(300);

            // create a new collision helper
            colHelper = new BDECollisionHelper();

            // create a new bloom settings and store a reference
            this.BloomSettings = new BDEBloomSettings();
        }
        #endregion


        #region Content Management
        /// <summary>
        /// Load your graphics content.
        /// </summary>
        public void LoadContent(BDELevel level)
        {
            GraphicsDevice device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;
            int width = device.PresentationParameters.BackBufferWidth;
            int height = device.PresentationParameters.BackBufferHeight;

            // initialize our shader effects
            DirectionalLightEffect.LoadContent(level);
            FinalCombineEffect.LoadContent(level);
            PointLightEffect.LoadContent(level);
            SpotLightEffect.LoadContent(level);

            // Core Target Setup
            SurfaceFormat format = device.PresentationParameters.BackBufferFormat;

            // we need to create a color, depth, and normal RT, as well as a render target for the light
            normalRT = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.None);
            // Depth is stored as a single 32-bit float per pixel, so it keeps more precision than
            // an 8-bit colour channel.
            depthRT = new RenderTarget2D(device, width, height, false, SurfaceFormat.Single, DepthFormat.None);
            lightRT = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.None);
            // Only colorRT has a depth buffer. With the three targets bound together in
            // DrawObjects, this is the depth buffer the G-buffer pass tests and writes.
            colorRT = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24);
            // fullScene has its own depth buffer so the G-buffer depth can be restored into it for
            // the later blended passes.
            fullScene = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24);

            // Create the bloom and blur RTs
            bloomTarget1 = new RenderTarget2D(device, width / 2, height / 2, false, format, DepthFormat.None);
            bloomTarget2 = new RenderTarget2D(device, width / 2, height / 2, false, format, DepthFormat.None);

            // initialize our sprite batch
            spriteBatch = new SpriteBatch(device);

            // ASsign our effects
            this.clearBufferEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\ClearGBuffer");
            this.clearLightEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\ClearLight");
            this.restoreDepthEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\RestoreDepthBuffer");
            this.bloomExtractEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\BloomExtract");
            this.bloomCombineEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\BloomCombine");
            this.gaussianBlurEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\GaussianBlur");
            this.filmRealEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\FilmRealEffect");
            FilmNoiseMap = filmRealEffect.Parameters["NoiseMap"];
            FilmSpeed = filmRealEffect.Parameters["Speed"];
            FilmScratch = filmRealEffect.Parameters["ScratchIntensity"];
            FilmTimer = filmRealEffect.Parameters["gTimer"];
            this.staticEffect = level.ContentManager.Load<Effect>("..\\GardaVo2Content\\Effects\\StaticEffect");
            StaticNoiseIntensity = staticEffect.Parameters["fNintensity"];
            StaticScanIntensity = staticEffect.Parameters["fSintensity"];
            StaticCount = staticEffect.Parameters["fScount"];
            StaticMonochrome = staticEffect.Parameters["Monochrome"];
            StaticTimer = staticEffect.Parameters["Timer"];


            // assign effect parameters
            restoreDepthParamTexture = restoreDepthEffect.Parameters["DepthTexture"];
            BloomThreshold = bloomExtractEffect.Parameters["BloomThreshold"];
            BloomIntensity = bloomCombineEffect.Parameters["BloomIntensity"];
            BaseIntensity = bloomCombineEffect.Parameters["BaseIntensity"];
            BloomSaturation = bloomCombineEffect.Parameters["BloomSaturation"];
            BaseSaturation = bloomCombineEffect.Parameters["BaseSaturation"];
            SampleWeights = gaussianBlurEffect.Parameters["SampleWeights"];
            SampleOffsets = gaussianBlurEffect.Parameters["SampleOffsets"];

            // setup our models
            this.sphereModel = level.ContentManager.Load<Model>("..\\GardaVo2Content\\Effects\\sphere");
            this.coneModel = level.ContentManager.Load<Model>("..\\GardaVo2Content\\Effects\\cone");

            // assign our textures
            noiseTexture = level.ContentManager.Load<Texture2D>("..\\GardaVo2Content\\Effects\\Noise");

            // initialize our half pixel
            this.halfPixel.X = 0.5f / device.PresentationParameters.BackBufferWidth;
            this.halfPixel.Y = 0.5f / device.PresentationParameters.BackBufferHeight;
        }


        /// <summary>
        /// Unload any non ContentManager content here
        /// </summary>
        public void UnloadContent()
        {
            // unload our shader effect info
            DirectionalLightEffect.UnloadContent();
            FinalCombineEffect.UnloadContent();
            PointLightEffect.UnloadContent();
            SpotLightEffect.UnloadContent();

            // remove all our render targets
            depthRT.Dispose();
            colorRT.Dispose();
            normalRT.Dispose();
            lightRT.Dispose();
            fullScene.Dispose();
            bloomTarget1.Dispose();
            bloomTarget2.Dispose();
            depthRT = null;
            colorRT = null;
            normalRT = null;
            lightRT = null;
            fullScene = null;
            bloomTarget1 = null;
            bloomTarget2 = null;

            // After this runs the octree, device and lists are null, so this instance cannot draw
            // again without being built anew.
            cameraFrustum = null;
            octree = null;
            device = null;
            visibleResultList = null;
            lights = null;
            renderQuadVerts = null;
            renderQuadIB = null;
            debugDraw = null;

            clearLightEffect = null;
            restoreDepthEffect = null;
            restoreDepthParamTexture = null;
            restoreDepthHalfPixel = null;
            BloomThreshold = null;
            BloomIntensity = null;
            BaseIntensity = null;
            BloomSaturation = null;
            BaseSaturation = null;
            SampleWeights = null;
            SampleOffsets = null;
            BloomSettings = null;

            clearBufferEffect = null;
            bloomExtractEffect = null;
            bloomCombineEffect = null;
            gaussianBlurEffect = null;
            filmRealEffect = null;
            staticEffect = null;
            FilmNoiseMap = null;
            FilmSpeed = null;
            FilmScratch = null;
            FilmTimer = null;
            StaticNoiseIntensity = null;
            StaticScanIntensity = null;
            StaticCount = null;
            StaticMonochrome = null;
            StaticTimer = null;

            sphereModel = null;
            noiseTexture = null;
            coneModel = null;
            colHelper = null;
            spriteBatch.Dispose();
            spriteBatch = null;
            if (instanceVertexBuffer != null)
                instanceVertexBuffer.Dispose();
            instanceVertexBuffer = null;

            DirectionalLightEffect = null;
            FinalCombineEffect = null;
            PointLightEffect = null;
            SpotLightEffect = null;

            shadowCasters = null;
            shadowCasterResults = null;
            visibleObjects = null;
            frustumCorners = null;
        }


        #endregion

        #region Draw Commands
        /// <summary>
        /// Draws all our objects. The Octree will cull the ones which will not be seen by the camera
        /// to hopefully speed up performance.
        /// 
        /// What we are going to do is draw each object, and then on a second pass, draw out the material
        /// properties into our various gbuffers. 
        /// </summary>
        public void DrawObjects(ref GameTime gameTime, int Stagger, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BDEPawn>> InstanceList)
        {
            // setup our device
            device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;

            // initialize our frustum check
            cameraFrustum.Matrix = GalnoTroGame.ActiveCamera.ViewProjection;

            // only check if we need to update if we're on an even tick.  This will save a lot of resources
            if (Stagger % 2 == 0)
                CheckForVisibleObjects(ref cameraFrustum);


            // make sure we have valid items to draw
            if (visibleResultList == null)
                return;



            #region Setup
            // Instancing is switched on at the start of every call.
            UseInstancing = true;
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;

            // set our 3 targets and prepare them for drawing
            device.SetRenderTargets(colorRT, normalRT, depthRT);

            // don't stencil while clearing the g-buffer
            device.DepthStencilState = DepthStencilState.DepthRead;

            // apply the clear effect which will clear our gbuffer
            clearBufferEffect.Techniques[0].Passes[0].Apply();
            // Corners (-1,-1) and (1,1) span all of clip space, so the clear effect covers every
            // pixel of all three targets.
            RenderQuad(Vector2.One * -1, Vector2.One);

            // make sure to enable depth writing again so our scene is
            // being written to the depth buffer!
            device.DepthStencilState = DepthStencilState.Default;
            #endregion

            #region Draw Call
            // clear our lists so we can refill them
            if (UseInstancing)
                foreach (List<BDEPawn> l in InstanceList.Values)
                    l.Clear();

            // loop through our visible results
            foreach (BDEPawn p in visibleResultList)
            {
                // check to make sure object is alive
                if (!p.IsAlive)
                    continue;

                // if we are using instancing, then fill or instance lists accordingly do NOT
                // draw yet
                // we dont instance actors or bones
                if (UseInstancing && p.Instance && !(p is BDEActor))
                    InstanceList[p.AssetName].Add(p);
                else
                {
                    // set our appropriate effect values unique to each object and draw.  This should
                    // push thte object into our gbuffer
                    p.SetVariables();
                    p.Draw(gameTime);
                }
            }

            // Instanced batches are drawn after all single objects, into the same G-buffer
            // targets.
            if (UseInstancing)
                DrawInstanceList(InstanceList);
            #endregion
        }

        /// <summary>
        /// Checks to see which objects are visible in our level, and puts them in a 
        /// list.  This should speed up collisions, as we wont need to compute the collisions each frame, 
        /// and culls out the objects we definitely wont see in the first place
        /// </summary>
        private void CheckForVisibleObjects(ref BoundingFrustum frustum)
        {
            // clear our list before we search it
            visibleObjects.Clear();

            // use the octree to determine whats visible by passing in the viewing frustum
            BoundingBox box = BoundingBox.CreateFromPoints(frustum.GetCorners());
            // If the octree reports nothing, the method returns before clearing, so the previous
            // visible list stays in use.
            if (!octree.CheckForCollisions(box, BDELevelObject.BoundingType.Frustum, frustum, ref visibleObjects, false, false))
                return;

            // check if our visible results equals null
            // if it doesnt, clear it
            visibleResultList.Clear();

            foreach (BDECollisionResult res in visibleObjects)
            {
                // do a cross reference to determine whether this is the object we want to draw
                if (res.CollisionObject is BDEPawn)
                    visibleResultList.Add((BDEPawn)res.CollisionObject);
            }
        }


        /// <summary>
        /// Renders a Quad Onto the Screen
        /// </summary>
        /// <param name="v1">Max Bounds</param>
        /// <param name="v2">Min Bounds</param>
        public void RenderQuad(Vector2 v1, Vector2 v2)
        {
            // Vertex 0 goes at (max X, min Y) with texture coordinate (1,1). For the usual call
            // with (-1,-1) and (1,1), this puts texture v=1 at the bottom of the screen, matching
            // textures whose v grows downward. The first argument is the lower corner and the
            // second the upper, whatever the param tags say.
            renderQuadVerts[0].Position.X = v2.X;
            renderQuadVerts[0].Position.Y = v1.Y;

            renderQuadVerts[1].Position.X = v1.X;
            renderQuadVerts[1].Position.Y = v1.Y;

            renderQuadVerts[2].Position.X = v1.X;
            renderQuadVerts[2].Position.Y = v2.Y;

            renderQuadVerts[3].Position.X = v2.X;
            renderQuadVerts[3].Position.Y = v2.Y;

            // The two triangles 0-1-2 and 2-3-0 share the diagonal from vertex 0 to vertex 2,
            // covering the whole rectangle.
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, renderQuadVerts, 0, 4, renderQuadIB, 0, 2);
        }


        /// <summary>
        /// Draws some directional lights on top of our previous texture
        /// </summary>
        public void DrawLights(ref GameTime gameTime, List<BDELevelObject> allObjects, int Stagger)
        {
            // this is a pretty expensive operation to do by superimposing a light frustum based on the camera type
            // around the object. Therefore, it is done in this manner, where we avoid calculating a light box/frustum
            // if we wont be using it.
            BoundingFrustum lightFrustum = GalnoTroGame.ActiveCamera.Frustum;

            // A NaN in the near plane means the camera's frustum has not been computed yet. The
            // values are refreshed once before any light is tested against it.
            if (Single.IsNaN(lightFrustum.Near.D))
            {
                GalnoTroGame.ActiveCamera.UpdateValues();
                lightFrustum = GalnoTroGame.ActiveCamera.Frustum;
            }

            // do a check to see which lights are in view, we will only calculate shadow maps for those
            // which are visible, again, keeping processing to a minimum
            #region Check Light State
            foreach (BDELight light in lights)
            {
                // do a check to see if the light is dead, if it is, just mark it as NOT collidable
                if (!light.IsAlive)
                {
                    // Dead lights are marked as not colliding, so the lighting loop skips them and
                    // the code below marks them dirty.
                    light.Collides = false;
                }
                else if (light is BDEDirectionalLight)
                {
                    light.Collides = true;
                }
                else if (light is BDESpotLight)
                {
                    // Spot and point lights are tested as a sphere of their radius, so a light
                    // just outside the frustum still counts if its reach crosses into view.
                    BoundingSphere boundary = new BoundingSphere(light.LightPosition, ((BDESpotLight)light).LightRadius);

                    CollisionData data;
                    light.Collides = colHelper.GetIntersectionNew(ref lightFrustum, ref boundary, out data);
                }
                else if (light is BDEPointLight)
                {
                    BoundingSphere boundary = new BoundingSphere(light.LightPosition, ((BDEPointLight)light).LightRadius);

                    CollisionData data;
                    light.Collides = colHelper.GetIntersectionNew(ref lightFrustum, ref boundary, out data);
                }

                // if the light DOESNT collide, then mark it as dirty.  It will want to update itself once
                // it has come back onto the screen
                if (!light.Collides)
                    light.Dirty = true;

                // only do shadow information if we really need to
                else if (light.DrawShadows)
                {
                    // keep track of whether or not the light is dirty, and no longer dirty
                    bool checkForShadows = light.Dirty;

                    // update the light frustum
                    if (checkForShadows && Stagger % 2 == 0)
                    {
                        // create a new view/projection matrix based on what lgiht is
                        if (light is BDEDirectionalLight)
                        {
                            BDEDirectionalLight dlight = light as BDEDirectionalLight;
                            Vector3[] lightFrus = GetLightFrustum(light);
                            light.LightViewProjection = CreateOrthogonalViewProjectionMatrix(dlight, lightFrus);

                            // according to the camera frustum, and the light frustum, recreate a new bounding box
                            dlight.CullingBox = GetLightBox(dlight, lightFrus);

                            // we dont want to store this light as dirty, this light needs to get checked
                            light.Dirty = true;
                        }
                        else if (light is BDESpotLight)
                        {
                            BDESpotLight slight = light as BDESpotLight;
                            light.LightViewProjection = CreateSpotLightViewProjectionMatrix(slight);
                            // A spot light's matrix depends only on the light itself. It is
                            // cleared from dirty here and not recomputed until it leaves and comes
                            // back into view.
                            light.Dirty = false;
                        }
                    }

                    // clear our list
                    shadowCasterResults.Clear();


                    // do a quick check with the Octree to see which objects will be visible to the camera within
                    // our light 
                    if (light is BDEDirectionalLight)
                        octree.CheckForCollisions(BDELevelObject.BoundingType.ObjectAlignedBox, ((BDEDirectionalLight)light).CullingBox, false, ref shadowCasterResults, true, true);
                    else if (light is BDESpotLight)
                        octree.CheckForCollisions(BDELevelObject.BoundingType.Sphere, ((BDESpotLight)light).CullingSphere, false, ref shadowCasterResults, true, true);


                    // a list of objects which are within our visible area
                    shadowCasters.Clear();

                    // get reference to our camera position
                    Vector3 camPos = GalnoTroGame.ActiveCamera.Position;

                    // loop through our collision results to do a second check for our light object
                    bool hasActor = false;

                    foreach (BDECollisionResult res in shadowCasterResults)
                    {
                        if (!(res.CollisionObject is BDEPawn))
                            continue;

                        BDEPawn pawn = res.CollisionObject as BDEPawn;

                        if(pawn.CastsShadow)
                        {
                            // is it an actor?  if so draw it
                            shadowCasters.Add(pawn);

                            // Actors may be animating, so a light with an actor in range has its
                            // shadow map redrawn every frame.
                            if (res.CollisionObject is BDEActor)
                                hasActor = true; //animation possible
                        }
                    }

                    // draw our shadow map
                    // check to make sure that its still got to be drawn
                    // 1)its not dirty
                    // 2) there is an actor animted
                    // 3) the light was just noted to be dirty
                    if (!light.ShadowMapDrawn || hasActor || checkForShadows)
                    {
                        device.SetRenderTarget(light.ShadowMap);
                        // Target and depth are cleared in two calls. The map starts white and at
                        // the far depth of 1 before the casters draw.
                        device.Clear(ClearOptions.Target, Color.White, 1.0f, 0);
                        device.Clear(ClearOptions.DepthBuffer, Color.White, 1.0f, 0);

                        // set our Depth Stencil State back to defualt in case we changed it
                        device.DepthStencilState = DepthStencilState.Default;
                        device.BlendState = BlendState.Opaque;

                        // draw our objects
                        foreach (BDEPawn p in shadowCasters)
                            p.DrawShadows(ref light.LightViewProjection);

                        // mark this as drawn
                        light.ShadowMapDrawn = true;
                    }
                }

            }//end foreach

            #endregion

            #region Specular Illumination
            // set our device to draw into our lighting target
            device.SetRenderTarget(lightRT);

            // clear our target
            device.Clear(Color.Transparent);

            // set the depth stencil state and blend state for each effect
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.None;

            // loop through our lights
            foreach (BDELight light in lights)
            {
                // dont draw if not seen
                if (!light.IsAlive)
                    continue;
                // Collides was set in the loop above, so only lights whose volume touches the
                // frustum are drawn.
                if (!light.Collides)
                    continue;


                // depending on the type, call the necessary draw commands
                if (light is BDEDirectionalLight)
                {
                    DrawDirectionalLight((BDEDirectionalLight)light);
                }
                else if (light is BDEPointLight)
                {
                    DrawPointLight((BDEPointLight)light);
                }
                else if (light is BDESpotLight)
                {
                    DrawSpotLight((BDESpotLight)light);
                }
            }
            #endregion

            #region Final Combine
            // set us so we can draw onto our base scene
            device.SetRenderTarget(fullScene);

            // our base scene targeting is completed, now we use the specular illumination map
            // to apply to our base scene
            device.DepthStencilState = DepthStencilState.Default;

            // we dont need to keep the alpha blending from the lighting targeting.
            // turn this off, as well as alpha testing
            {
                // setup out target to copy our depth stencil information to
                // the global depth buffer, so that when we draw in 3D again, we keep the depth information
                // of the objects that we drew in 2D
                Viewport viewport = device.Viewport;

                // Restore the Depth Buffer using the RestoreDepthBuffer effect
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, restoreDepthEffect);
                // The restore effect writes depthRT's stored depth into fullScene's depth buffer.
                // Particles and billboards drawn later then depth-test against the lit scene.
                spriteBatch.Draw(depthRT, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White);
                spriteBatch.End();

                // setup for the final combine
                device.DepthStencilState = DepthStencilState.DepthRead;
                device.BlendState = BlendState.Opaque;

                // setup our final combine effect
                FinalCombineEffect.ColorMap.SetValue(colorRT);
                FinalCombineEffect.LightMap.SetValue(lightRT);
                FinalCombineEffect.HalfPixel.SetValue(halfPixel);

                // apply the technique and render a full screen quad onto our rendertarget
                FinalCombineEffect.Apply();

                // The combine multiplies or adds lightRT onto colorRT inside the effect. The quad
                // only makes sure every pixel runs it.
                RenderQuad(Vector2.One * -1, Vector2.One);
            }
            #endregion

        }

        /// <summary>
        /// Renders any post process effects.  Starts with a "full Scene" target and applies effects which pushes
        /// the full scene out onto the backbuffer (null)
        /// </summary>
        public void DrawPostProcess(GameTime gameTime)
        {
            // just some initial target settings
            RenderTarget2D startScene = fullScene;
            // colorRT is reused as the second ping-pong buffer. It matches fullScene in size and
            // format, and its G-buffer colour has already been consumed by the final combine.
            RenderTarget2D endScene = colorRT;

            if (BloomEnabled)
            {
                DrawBloom(startScene, endScene);
                // After each enabled pass the two targets swap, so startScene always holds the
                // latest image whichever effects are on. With every effect off, fullScene goes
                // straight to the screen.
                RenderTarget2D temp = startScene;
                startScene = endScene;
                endScene = temp;
            }

            if (FilmRealEnabled)
            {
                DrawFilmReal(startScene, endScene, gameTime);
                RenderTarget2D temp = startScene;
                startScene = endScene;
                endScene = temp;
            }

            if (StaticEnabled)
            {
                DrawStaticEffect(startScene, endScene, gameTime);
                RenderTarget2D temp = startScene;
                startScene = endScene;
                endScene = temp;
            }

            // set target back to the back buffer and push our results onto it
            device.SetRenderTarget(null);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            // The image is drawn at its own size. Every target here is created at back buffer
            // size, so it fills the screen.
            spriteBatch.Draw(startScene, new Rectangle(0, 0, startScene.Width, startScene.Height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// PostProcess Effect which draws a film real effect to the target
        /// </summary>
        /// <param name="startTarget"></param>
        /// <param name="endTarget"></param>
        /// <param name="gTime"></param>
        private void DrawFilmReal(RenderTarget2D startTarget, RenderTarget2D endTarget, GameTime gTime)
        {
            // assign values to our effect
            FilmNoiseMap.SetValue(noiseTexture);
            FilmSpeed.SetValue(0.001f);
            FilmScratch.SetValue(0.9f);
            // The timer is sent in seconds, for example 2500 ms of game time becomes 2.5.
            FilmTimer.SetValue((float)gTime.TotalGameTime.TotalMilliseconds / 1000);

            DrawFullscreenQuad(startTarget, endTarget, filmRealEffect);
        }

        /// <summary>
        /// PostProcess Effect which draws a static effect on top of the target
        /// </summary>
        /// <param name="startTarget"></param>
        /// <param name="endTarget"></param>
        /// <param name="gTime"></param>
        private void DrawStaticEffect(RenderTarget2D startTarget, RenderTarget2D endTarget, GameTime gTime)
        {
            // assign values to our effect
            StaticNoiseIntensity.SetValue(0.9f);
            StaticScanIntensity.SetValue(0.1f);
            // The static count and intensities are fixed values. Only the monochrome switch comes
            // from outside.
            StaticCount.SetValue(2048);
            StaticMonochrome.SetValue(StaticBlackAndWhite);
            StaticTimer.SetValue((float)gTime.TotalGameTime.TotalMilliseconds / 1000);

            DrawFullscreenQuad(startTarget, endTarget, staticEffect);
        }

        /// <summary>
        /// Draws the Bloom Effect
        /// </summary>
        private void DrawBloom(RenderTarget2D startTarget, RenderTarget2D endTarget)
        {
            // setup our device to use the linear clamp
            device.SamplerStates[1] = SamplerState.LinearClamp;

            // then draw the effect taking the result of the base scene rendering and using that to get the
            // bloom parts
            BloomThreshold.SetValue(BloomSettings.BloomThreshold);
            DrawFullscreenQuad(startTarget, bloomTarget1, bloomExtractEffect);

            // Blur the surface using the gaussian blur for the x-direction
            SetBlurEffectParameters(1.0f / bloomTarget1.Width, 0);
            DrawFullscreenQuad(bloomTarget1, bloomTarget2, gaussianBlurEffect);

            // Blur the target using the gaussian blur for the y-direction
            SetBlurEffectParameters(0, 1.0f / bloomTarget1.Height);
            DrawFullscreenQuad(bloomTarget2, bloomTarget1, gaussianBlurEffect);

            device.SetRenderTarget(endTarget);

            // setup our effect parameters so we can combine the scene for our buffers
            BloomIntensity.SetValue(BloomSettings.BloomIntensity);
            BaseIntensity.SetValue(BloomSettings.BaseIntensity);
            BloomSaturation.SetValue(BloomSettings.BloomSaturation);
            BaseSaturation.SetValue(BloomSettings.BaseSaturation);

            // Combine the scene by passing in texture 1; MonoGame binds each sampler from its
            // effect parameter when the pass is applied, so the parameter carries it too.
            device.Textures[1] = startTarget;
            bloomCombineEffect.Parameters["BaseTexture"].SetValue(startTarget);

            Viewport viewport = device.Viewport;
            // This draws at viewport size into endTarget, stretching the half-size blur back over
            // the full frame.
            DrawFullscreenQuad(bloomTarget1, viewport.Width, viewport.Height, bloomCombineEffect);
        }



        /// <summary>
        /// Sets the bloom effect gaussian effect parmaters.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            // get our effect
            EffectParameter weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            EffectParameter offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // create a new array based off that parameter's size
            int sampleCount = weightsParameter.Elements.Count;
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = (float)i * 2 + 1.5f;
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // The constant factor in ComputeGaussian cancels here. Only the relative falloff
                // set by BlurAmount affects the result, and the weights sum to one.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new weighting values.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        /// <summary>
        /// Computes a gaussian correlation value for given distance from center of blur.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float blurAmount = this.BloomSettings.BlurAmount;

            // BlurAmount acts as the standard deviation in the exponent. For BlurAmount 4, the tap
            // at n=2 keeps exp(-4/32), about 0.88 of the centre weight before normalisation.
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * blurAmount) * Math.Exp(-(n * n) / (2 * blurAmount * blurAmount)));
        }


        /// <summary>
        /// Convenience method to draw a full-screen quad.
        /// Draws onto the given render target.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            device.SetRenderTarget(renderTarget);
            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect);
        }

        /// <summary>
        /// Convenience method to draw a full-screen quad.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws secondary objects, like particles, billboards
        /// </summary>
        /// <param name="particles"></param>
        /// <param name="billboards"></param>
        /// <param name="gameTime"></param>
        public void DrawBlendedObjects(List<BDEParticle> particles, List<BDEBillboard> billboards, GameTime gameTime)
        {
            #region Draw Calls for Particles and Billboards
            // draw our particles
            foreach (BDEParticle p in particles)
            {
                // dont draw if not seen
                if (!p.IsAlive)
                    continue;

                // hacky, but allow our particles to be affected by our lit scene
                p.Draw(gameTime, lightRT);
            }

            // Dont depth test for the billboards, because they are rendered so that they arent culled as they
            // pivot towards the camera.
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.LinearClamp;

            // Render any Opaque Billboards
            foreach (BDEBillboard bboard in billboards)
            {
                // skip this if the bboard is dead
                if (!bboard.IsAlive)
                    continue;

                bboard.DrawOpaque(gameTime, lightRT, halfPixel);
            }

            // there is no alpha transparency state, and using the alpha blend state alters the z buffer
            device.BlendState = BlendState.NonPremultiplied;


            // keep stencil so we dont double draw onto our scene
            device.DepthStencilState = DepthStencilState.DepthRead;
            foreach (BDEBillboard bboard in billboards)
            {
                // skip this if the bboard is dead
                if (!bboard.IsAlive)
                    continue;

                bboard.DrawAlpha(gameTime, lightRT, halfPixel);
            }
            #endregion
        }
        #endregion


        #region Draw Directional Light
        /// <summary>
        /// Draws a directional light within the scene
        /// </summary>
        /// <param name="light">Reference to the BDEDirectionalLight</param>
        private void DrawDirectionalLight(BDEDirectionalLight light)
        {
            // extract information
            Vector3 direction = light.LightDirection;
            Color color = light.LightColor;

            // set the cullmode as we are drawing a quad
            device.RasterizerState = RasterizerState.CullCounterClockwise;

            // assign effect parameters if they havent already been set
            if (!SetupDLight)
            {
                DirectionalLightEffect.ColorMap.SetValue(colorRT);
                DirectionalLightEffect.NormalMap.SetValue(normalRT);
                DirectionalLightEffect.DepthMap.SetValue(depthRT);
                DirectionalLightEffect.HalfPixel.SetValue(halfPixel);
            }

            // assign values that change due to the light
            DirectionalLightEffect.LightDirection.SetValue(direction);
            DirectionalLightEffect.Color.SetValue(color.ToVector3());
            DirectionalLightEffect.CameraPosition.SetValue(GalnoTroGame.ActiveCamera.Position);
            // The inverse view-projection lets the shader rebuild world positions from the stored
            // depth.
            DirectionalLightEffect.InvertViewProjection.SetValue(Matrix.Invert(GalnoTroGame.ActiveCamera.ViewProjection));

            // directioanl light can only be a shadow caster, the base class deteremines fi hte light is a
            // shadow caster or not
            DirectionalLightEffect.CastsShadows.SetValue(light.DrawShadows);

            // set up new shadow variables if this light is a shadow caster
            if (light.DrawShadows)
            {
                DirectionalLightEffect.LightViewProjection.SetValue(light.LightViewProjection);
                DirectionalLightEffect.ShadowMap.SetValue(light.ShadowMap);
                // The shadow map is treated as square, so one size is used for both axes.
                DirectionalLightEffect.ShadowMapSize.SetValue(new Vector2(light.ShadowMapSize, light.ShadowMapSize));
                DirectionalLightEffect.DepthBias.SetValue(light.DepthBias);
                DirectionalLightEffect.ShadeReductionPercentage.SetValue(light.ShadeReductionPercentage);
                DirectionalLightEffect.NumberOfSamples.SetValue(light.NumberOfSamples);
            }

            // apply the effect
            DirectionalLightEffect.Apply();

            // draw a quad recieving the effect
            RenderQuad(Vector2.One * -1, Vector2.One);

            // set this to true since since we can assume we don't need to reassign shader values w/
            // relation to the camera position and the gbuffers
            SetupDLight = true;
        }
        #endregion


        #region Draw Point Light
        /// <summary>
        /// Draws a point light within the scene
        /// </summary>
        /// <param name="light">Reference to the BDEPointLight</param>
        private void DrawPointLight(BDEPointLight light)
        {
            // extrct off position, color, radius and intensity
            Vector3 position = light.LightPosition;
            Color color = light.LightColor;
            float radius = light.LightRadius;
            float intensity = light.LightIntensity;

            // assign effect parameters if they havent already been set
            if (!SetupPLight)
            {
                PointLightEffect.ColorMap.SetValue(colorRT);
                PointLightEffect.NormalMap.SetValue(normalRT);
                PointLightEffect.DepthMap.SetValue(depthRT);
                PointLightEffect.HalfPixel.SetValue(halfPixel);
            }

            // assign values that will depend on the light itself
            Matrix sphereWorldMatrix = Matrix.CreateScale(radius) * Matrix.CreateTranslation(position);
            PointLightEffect.World.SetValue(sphereWorldMatrix);
            PointLightEffect.View.SetValue(GalnoTroGame.ActiveCamera.View);
            PointLightEffect.Projection.SetValue(GalnoTroGame.ActiveCamera.Projection);
            PointLightEffect.LightPosition.SetValue(position);
            PointLightEffect.Color.SetValue(color.ToVector3());
            PointLightEffect.LightRadius.SetValue(radius);
            PointLightEffect.LightIntensity.SetValue(intensity);

            PointLightEffect.CameraPosition.SetValue(GalnoTroGame.ActiveCamera.Position);
            PointLightEffect.InvertViewProjection.SetValue(Matrix.Invert(GalnoTroGame.ActiveCamera.ViewProjection));


            // calculate the distance between the camera and light center
            float cameraToCenter = Vector3.Distance(GalnoTroGame.ActiveCamera.Position, position) - GalnoTroGame.ActiveCamera.NearPlane;

            // get the near and far planes of our frustum and calculate the intersection
            // type between the frustum and the light's bounding sphere
            Plane far = GalnoTroGame.ActiveCamera.Frustum.Far;
            Plane near = GalnoTroGame.ActiveCamera.Frustum.Near;

            // check the location of the light volume against both planes
            PlaneIntersectionType fType = far.Intersects(light.CullingSphere);
            PlaneIntersectionType nType = near.Intersects(light.CullingSphere);

            // make sure the light isnt bigger than our camera or it can cause chsader problems
            if (radius * 2 > GalnoTroGame.ActiveCamera.FarPlane - GalnoTroGame.ActiveCamera.NearPlane)
                throw new Exception("Light Volume is larger than Camera.  This will cause rendering issues");

            // set our device to use the correct cull mode.  Since when the camera is
            // outside the light volume, we see the "back" of the light volume, and when inside, we see the
            // "front" of the light volume when drawing.
            if (fType == PlaneIntersectionType.Intersecting && nType == PlaneIntersectionType.Back && cameraToCenter > radius)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else if (fType == PlaneIntersectionType.Intersecting && nType == PlaneIntersectionType.Back && cameraToCenter < radius)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else if (fType == PlaneIntersectionType.Back && nType == PlaneIntersectionType.Intersecting && cameraToCenter > radius)
                device.RasterizerState = RasterizerState.CullClockwise;
            else if (fType == PlaneIntersectionType.Back && nType == PlaneIntersectionType.Intersecting && cameraToCenter < radius)
                device.RasterizerState = RasterizerState.CullClockwise;
            else if (fType == PlaneIntersectionType.Back && nType == PlaneIntersectionType.Back && cameraToCenter > radius)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else if (fType == PlaneIntersectionType.Back && nType == PlaneIntersectionType.Back && cameraToCenter < radius)
                device.RasterizerState = RasterizerState.CullClockwise;
            else if (fType == PlaneIntersectionType.Intersecting && nType == PlaneIntersectionType.Intersecting && cameraToCenter > radius)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else if (fType == PlaneIntersectionType.Intersecting && nType == PlaneIntersectionType.Intersecting && cameraToCenter < radius)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else if (fType == PlaneIntersectionType.Front)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else if (nType == PlaneIntersectionType.Front)
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            else
                device.RasterizerState = RasterizerState.CullClockwise;

            PointLightEffect.Apply();
            foreach (ModelMesh mesh in sphereModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    device.SetVertexBuffer(meshPart.VertexBuffer);
                    device.Indices = meshPart.IndexBuffer;
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset,
                        0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                }
            }

            // The flag keeps the G-buffer bindings for point lights from being set again.
            SetupPLight = true;
        }
        #endregion


        #region Draw Spot Light
        /// <summary>
        /// Draws a spot light within the scene
        /// </summary>
        /// <param name="light">Reference to the BDESpotLight</param>
        private void DrawSpotLight(BDESpotLight light)
        {
            // extrct off position, direction, color, radius and intensity
            Vector3 position = light.LightPosition;
            Vector3 direction = light.LightDirection;
            Color color = light.LightColor;
            float radius = light.LightRadius;

            // assign effect parameters if they havent already been set
            if (!SetupSLight)
            {
                SpotLightEffect.ColorMap.SetValue(colorRT);
                SpotLightEffect.NormalMap.SetValue(normalRT);
                SpotLightEffect.DepthMap.SetValue(depthRT);
                SpotLightEffect.HalfPixel.SetValue(halfPixel);
            }

            // tell the effect whether this light casts a shadow
            SpotLightEffect.CastsShadows.SetValue(light.DrawShadows);

            // assign values that will depend on the light itself
            direction.Normalize();
            // The volume is scaled uniformly by the radius and translated only. The light's
            // direction reaches the shader as a parameter, not through the world matrix.
            Matrix coneWorldMatrix = Matrix.CreateScale(radius) * Matrix.CreateTranslation(position);
            SpotLightEffect.World.SetValue(coneWorldMatrix);
            SpotLightEffect.View.SetValue(GalnoTroGame.ActiveCamera.View);
            SpotLightEffect.Projection.SetValue(GalnoTroGame.ActiveCamera.Projection);
            SpotLightEffect.LightPosition.SetValue(position);
            SpotLightEffect.Color.SetValue(color.ToVector3());
            SpotLightEffect.LightRadius.SetValue(radius);
            // The direction was normalised a few lines up, so the shader gets a unit vector
            // whatever length the light stores.
            SpotLightEffect.LightDirection.SetValue(direction);
            // The cone angles are full apertures, as in the shadow projection, so the shader gets
            // the cosines of their halves.
            SpotLightEffect.LightInnerCosine.SetValue((float)Math.Cos(MathHelper.ToRadians(light.LightInnerConeAngle) * 0.5f));
            SpotLightEffect.LightOuterCosine.SetValue((float)Math.Cos(MathHelper.ToRadians(light.LightOuterConeAngle) * 0.5f));
            SpotLightEffect.LightIntensity.SetValue(light.LightIntensity);

            SpotLightEffect.CameraPosition.SetValue(GalnoTroGame.ActiveCamera.Position);
            SpotLightEffect.InvertViewProjection.SetValue(Matrix.Invert(GalnoTroGame.ActiveCamera.ViewProjection));

            // set the shadow values if it casts a shadow
            if (light.DrawShadows)
            {
                SpotLightEffect.LightViewProjection.SetValue(light.LightViewProjection);
                SpotLightEffect.ShadowMap.SetValue(light.ShadowMap);
                SpotLightEffect.ShadowMapSize.SetValue(new Vector2(light.ShadowMapSize, light.ShadowMapSize));
                SpotLightEffect.DepthBias.SetValue(light.DepthBias);
                SpotLightEffect.ShadeReductionPercentage.SetValue(light.ShadeReductionPercentage);
                SpotLightEffect.NumberOfSamples.SetValue(light.NumberOfSamples);
            }

            // calculate the distance between the camera and light center
            float cameraToCenter = Vector3.Distance(GalnoTroGame.ActiveCamera.Position, position);

            // get the near and far planes of our frustum and calculate the intersection
            // type between the frustum and the light's bounding sphere
            Plane far = GalnoTroGame.ActiveCamera.Frustum.Far;
            Plane near = GalnoTroGame.ActiveCamera.Frustum.Near;

            PlaneIntersectionType fType = far.Intersects(light.CullingSphere);
            PlaneIntersectionType nType = near.Intersects(light.CullingSphere);

            // A volume crossing the far plane takes counter-clockwise culling, and one crossing or
            // behind the near plane takes clockwise. Only a volume fully between the planes uses
            // the distance test.
            if (fType == PlaneIntersectionType.Intersecting)
            {
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            }
            else if (nType == PlaneIntersectionType.Intersecting || nType == PlaneIntersectionType.Back)
            {
                device.RasterizerState = RasterizerState.CullClockwise;
            }
            else
            {
                if (cameraToCenter > radius)
                {
                    device.RasterizerState = RasterizerState.CullClockwise;
                }
                else
                {
                    // make sure the light isnt bigger than our camera or it can cause chsader problems
                    if (radius * 2 > GalnoTroGame.ActiveCamera.FarPlane - GalnoTroGame.ActiveCamera.NearPlane)
                        throw new Exception("Light Volume is larger than Camera.  This will cause rendering issues");
                    device.RasterizerState = RasterizerState.CullCounterClockwise;
                }
            }
            
            
            SpotLightEffect.Apply();
            foreach (ModelMesh mesh in sphereModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    device.SetVertexBuffer(meshPart.VertexBuffer);
                    device.Indices = meshPart.IndexBuffer;
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset,
                        0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                }
            }

            // The flag keeps the G-buffer bindings for spot lights from being set again.
            SetupSLight = true;
        }
        #endregion


        #region Box/Frustum Creation and Mapping Helpers

        /// <summary>
        /// Given the camera's bounding frustum, and the light's specific orientation, create an
        /// enclosing frustum box to do collision checks with so we only draw objects in our light's view
        /// space
        /// </summary>
        /// <param name="light"></param>
        /// <param name="points"></param>
        private BDEObjectOrientedBoundingBox GetLightBox(BDEDirectionalLight light, Vector3[] points)
        {
            // get our camera frustum bounding box
            BoundingBox cameraBox = BoundingBox.CreateFromPoints(GalnoTroGame.ActiveCamera.Frustum.GetCorners());

            // get the center of the box
            Vector3 comb = cameraBox.Max + cameraBox.Min;
            // The centre is the midpoint of the camera frustum's axis-aligned box. It later
            // replaces the oriented box's centre.
            Vector3 boxCenter = comb * 0.5f;

            // create a new bounding box from the cameraBox, using the point within our lght's frustum
            //
            // calculate our light's orientation using the equation -normal * -1, which gives us the
            // light's direction
            Vector3 lightDir = -light.LightDirection;

            // Looking straight along the up vector makes CreateLookAt degenerate, so X is nudged
            // by 0.001 first.
            if (lightDir == Vector3.Up || lightDir == Vector3.Down)
                lightDir.X = lightDir.X + 0.001f;

            // Only the rotation of this look-at matrix is kept. The eye position is dropped when
            // the box centre is set below.
            Matrix lightMatrix = Matrix.CreateLookAt(Vector3.Zero, lightDir, Vector3.Up);

            BoundingBox newBox = BoundingBox.CreateFromPoints(points);

            // the position along the Z and Y axes are a bit wonky, so readjust it to be based
            // half way between the top of the frustum and the max of the light
            newBox.Max = newBox.Max + new Vector3(0, 2000, 0);
            newBox.Min = newBox.Min + new Vector3(0, -2000, 0);

            BDEObjectOrientedBoundingBox objBox = BDEObjectOrientedBoundingBox.CreateFromBoundingBox(newBox);

            // get out the orientation
            Quaternion orient = Quaternion.CreateFromRotationMatrix(lightMatrix);

            objBox.Orientation = orient;
            objBox.Center = boxCenter;

            return objBox;
        }


        private BoundingBox GetLightCameraBox(Vector3[] lightFrust)
        {
            // check our frustum points and keep grabbing the max and min from both new arrays
            return BoundingBox.CreateFromPoints(lightFrust);
        }

        /// <summary>
        /// Gets the camera frustum corners rotated by the light's rotation
        /// </summary>
        /// <returns></returns>
        private Vector3[] GetLightFrustum(BDELight light)
        {
            // GetCorners returns a new array, which replaces the field. The same array is passed
            // on to the matrix and box builders for this light.
            frustumCorners = GalnoTroGame.ActiveCamera.Frustum.GetCorners();
            for (int i = 0; i < frustumCorners.Length; i++)
                frustumCorners[i] = Vector3.Transform(frustumCorners[i], light.LightRotation);

            return frustumCorners;
        }

        /// <summary>
        /// A single static value is reused for the result. Quaternion is a struct, so each caller
        /// gets its own copy of the returned value.
        /// </summary>
        private static Quaternion qRotation = new Quaternion();
        /// <summary>
        /// Gets the rotation which turns one vector onto another.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static Quaternion GetRotationTo(Vector3 from, Vector3 destination)
        {
            // Both inputs are normalised on copies, so the caller's vectors are not changed and
            // only their directions matter.
            Vector3 normFrom = new Vector3(from.X, from.Y, from.Z);
            Vector3 normDest = destination;
            normFrom.Normalize();
            normDest.Normalize();
            Vector3 axis = Vector3.Cross(normFrom, normDest);
            float angle = Vector3.Dot(normFrom, normDest);

            // Vectors that already point the same way (dot of 1 or more after rounding) need no
            // turn, so the identity is returned before the square root.
            if (angle >= 1.0f)
                return Quaternion.Identity;

            // Opposite vectors have no single cross product axis, so the half turn is taken about
            // any axis at right angles to the start.
            if (angle <= -1.0f)
            {
                axis = Vector3.Cross(Vector3.UnitX, normFrom);
                if (axis.LengthSquared() < 1e-6f)
                    axis = Vector3.Cross(Vector3.UnitY, normFrom);
                return Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), MathHelper.Pi);
            }

            // The rotation is built from half-angle values. s equals 2·cos(θ/2), and the cross
            // product has length sin θ, so dividing it by s leaves sin(θ/2) on the axis and W ends
            // up as cos(θ/2). For a 90° turn, angle is 0, s is √2, W is about 0.707 and each axis
            // part is the cross product times about 0.707.
            float s = (float)System.Math.Sqrt((1f + angle) * 2.0f);
            float invS = 1f / s;

            // return new quaternion
            qRotation.X = axis.X * invS;
            qRotation.Y = axis.Y * invS;
            qRotation.Z = axis.Z * invS;
            qRotation.W = s * 0.5f;

            return qRotation;
        }

        #region ShadowMap Helper Functions
        /// <summary>
        /// Create a matrix which takes the light frustum of our camera, and the light itself and creates
        /// a (sort of) a orthogonal projection matrix based on our light.
        /// </summary>
        /// <returns></returns>
        private Matrix CreateOrthogonalViewProjectionMatrix(BDEDirectionalLight light, Vector3[] lightFrus)
        {
            // We want to create an enclosing square/frustum to caste shadows from lights.    Part of the solution
            // is uisng an orthogonal projection, and another is using a LookAt matrix, along the translated
            // frustum with the use of a position vector.
            // Set the vectors for the LookAt transformation.  We are going to set our type along the normal
            // so give us a nice enclosed cube
            Vector3 lightDir = -light.LightDirection;

            // get the axes-aligned bounding box so we can determine where the midpoint is along the z axis
            // this will help us determine which frustum plane we are going to push along the light
            BoundingBox bounds = GetLightCameraBox(lightFrus);
            // The box's full size on each axis sets the orthographic width, height and depth
            // below.
            Vector3 boundingBoxDims = bounds.Max - bounds.Min;

            // breakup the number into half(we need half of each of the axis lengths) to create a proper enclosing box
            Vector3 temp = boundingBoxDims;
            temp = temp * 0.5f;

            // reassign this value so we are working in the correct axes
            Vector3 lightPosition = bounds.Min + temp;
            // The eye is placed at the centre of the box in X and Y but at its minimum Z.
            lightPosition.Z = bounds.Min.Z;

            // turn the frustum corner into a quaternion and apply it to our vectors
            lightPosition = Vector3.Transform(lightPosition, Matrix.Invert(light.LightRotation));

            // Create the view
            Matrix viewMatrix = Matrix.CreateLookAt(lightPosition, lightPosition - lightDir, Vector3.Up);

            // Create the projection
            Matrix projMatrix = Matrix.CreateOrthographic(boundingBoxDims.X, boundingBoxDims.Y, -boundingBoxDims.Z, boundingBoxDims.Z);

            // return it baby
            return viewMatrix * projMatrix;
        }

        /// <summary>
        /// Creates a spot light matrix based off of the light and assigns it to the spot light
        /// </summary>
        /// <returns></returns>
        private Matrix CreateSpotLightViewProjectionMatrix(BDESpotLight light)
        {
            // get our position
            Vector3 lightDirection = -light.LightDirection;
            Vector3 position = light.LightPosition;

            // if the direction is up or down, we have to get out of the singularity
            if (lightDirection == Vector3.Down || lightDirection == Vector3.Up)
                lightDirection = lightDirection + new Vector3(0.001f, 0, 0);

            // create the view matrix
            Matrix viewMatrix = Matrix.CreateLookAt(position, (position - lightDirection), Vector3.Up);

            // create our projection matrix
            Matrix projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Math.Max(light.LightInnerConeAngle, light.LightOuterConeAngle)), 1.0f, 1.0f, light.LightRadius);

            // return it baby! We will explode it up in the shader
            return viewMatrix * projMatrix;
        }

        
        #endregion
        #endregion

        #region Draw Instances
        
        /// <summary>
        /// Handles code for rendering instanced meshes.  
        /// </summary>
        void DrawInstanceList(Dictionary<string, List<BDEPawn>> instanceList)
        {
            foreach (List<BDEPawn> list in instanceList.Values)
            {
                // check to see if this particular list is empty
                if (list.Count == 0)
                    continue;

                // assign our instance matrices to the array
                System.Array.Resize<Matrix>(ref instances, list.Count);
                for (int i = 0; i < list.Count; i++)
                    instances[i] = list[i].World;

                // do a quick check to make sure our instance vertex buffer isnt null
                // if it is, then create it
                if (instanceVertexBuffer == null || instances.Length > instanceVertexBuffer.VertexCount)
                {
                    if (instanceVertexBuffer != null)
                        instanceVertexBuffer.Dispose();
                    instanceVertexBuffer = new DynamicVertexBuffer(device, instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
                }

                // grab out the data fro our list of objects, use the first one, as they all share the
                // same stuff
                BDEPawn pawn = list[0];

                Model model = pawn.model;

                // Streams are unbound before SetData, since a vertex buffer cannot be written
                // while it is bound to the device.
                device.SetVertexBuffers(null);
                // Discard hands back fresh memory instead of waiting on the GPU to finish with the
                // previous contents.
                instanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {

                        // Stream 0 carries the mesh with frequency 0. Stream 1 steps once per
                        // instance, so each copy reads its own matrix.
                        device.SetVertexBuffers(
                            new VertexBufferBinding(part.VertexBuffer, part.VertexOffset, 0),
                            new VertexBufferBinding(instanceVertexBuffer, 0, 1));

                        device.Indices = part.IndexBuffer;

                        Effect effect = part.Effect;

                        BDEPawn.GeneralEffParam generalParams = pawn.parameters[effect];


                        // tell the effect what technique to use then call preDraw which should take care of
                        // assigning the common effect params
                        effect.CurrentTechnique = generalParams.InstancedDraw;

                        // pass in the world, view, and projection matrices
                        generalParams.World.SetValue(pawn.nonAnimatedBoneTransform[mesh.ParentBone.Index]);
                        generalParams.View.SetValue(GalnoTroGame.ActiveCamera.View);
                        generalParams.Projection.SetValue(GalnoTroGame.ActiveCamera.Projection);

                        // assign specular intensity and power
                        generalParams.SpecularIntensity.SetValue(pawn.SpecularIntensity);
                        generalParams.SpecularPower.SetValue(pawn.SpecularPower);

                        // and if we need to draw normals
                        generalParams.UseNormalMap.SetValue(pawn.UseNormalMap);
                        generalParams.DrawNormals.SetValue(pawn.DrawNormals);

                        foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                        {
                            pass.Apply();
                            // Every pass draws the full batch in one call, one copy per entry in
                            // instances.
                            device.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount, instances.Length);
                        }
                    }
                }

                
            }
            
        }

        #endregion

    }//end class BDEDeferredRender
}//end
