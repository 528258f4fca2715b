/*
 * Holds one playable level: its objects, lights, billboards and particles, an octree for spatial
 * queries, and a deferred renderer that draws them. Objects can be added before or after
 * LoadContent; once the level is loaded, new pawns are loaded and put into the octree right away.
 * Update and Draw walk these lists each frame, spreading actor updates over StaggerAmount frames
 * and passing a draw stagger index to the renderer. UnloadContent nulls the level's references, so
 * the instance is not used again afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace GardaVo
{
    public class BDELevel : BDEGameScreen
    {
        private BDEDeferredRender deferredRender;
        private BDEOctree octree;
        private ContentManager levelContentManager;

        public BDENavigationMesh navMesh;

        private List<BDELevelObject> allLevelObjects = new List<BDELevelObject>();
        /// <summary>
        /// Keyed by pawn AssetName. AddGameObject creates an empty list the first time a non-actor
        /// pawn with a new asset name arrives, and the whole dictionary goes to the renderer's
        /// DrawObjects.
        /// </summary>
        private Dictionary<string, List<BDEPawn>> InstanceList;

        private List<BDELight> lights = new List<BDELight>();
        private List<BDEBillboard> billboards = new List<BDEBillboard>();
        private List<BDEParticle> particles = new List<BDEParticle>();

        public bool Loaded = false;

        public BDEPlayer Player;


        BoundingFrustum cameraFrustum = new BoundingFrustum(Matrix.Identity);

        /// <summary>
        /// An actor updates only on frames where CurrentStagger equals its StaggerGroupID.
        /// StaggerCounter hands out those IDs in AddGameObject.
        /// </summary>
        public int StaggerAmount = 1;
        internal int CurrentStagger = 0;
        internal int StaggerCounter = 0;
        /// <summary>
        /// CurrentDrawStagger cycles 0 to DrawStaggerAmount-1 (0,1,0,1 with the default 2) and is
        /// passed to DrawObjects and DrawLights.
        /// </summary>
        public int DrawStaggerAmount = 2;
        internal int CurrentDrawStagger = 0;

        public DebugDraw debugDraw;

        internal ContentManager ContentManager 
        { 
            get { return levelContentManager; }
        }

        public List<BDELevelObject> AllLevelObjects 
        {
            get { return allLevelObjects; }
        }

        public List<BDELight> AllLevelLights
        {
            get { return lights; }
        }

        /// <summary>
        /// These toggles forward to the octree or renderer, so they only work until UnloadContent
        /// nulls both.
        /// </summary>
        public bool ShowOctree
        {
            get { return octree.DrawOctreeBoxes; }
            set { octree.DrawOctreeBoxes = value; }
        }

        public bool UseQuadTree
        {
            get { return octree.ForceQuadTree; }
            set { octree.ForceQuadTree = value; }
        }

        public bool EnableStatic
        {
            get { return deferredRender.StaticEnabled; }
            set { deferredRender.StaticEnabled = value; }
        }

        public bool EnableBloom
        {
            get { return deferredRender.BloomEnabled; }
            set { deferredRender.BloomEnabled = value; }
        }

        public bool EnableFilm
        {
            get { return deferredRender.FilmRealEnabled; }
            set { deferredRender.FilmRealEnabled = value; }
        }

        public bool StaticBlackAndWhite
        {
            get { return deferredRender.StaticBlackAndWhite; }
            set { deferredRender.StaticBlackAndWhite = value; }
        }

        /// <summary>
        /// The octree and light list must exist before the renderer is built, because they are
        /// passed to it by reference.
        /// </summary>
        public BDELevel(BDEPlayer Player)
        {
            this.Player = Player;

            octree = new BDEOctree();

            // connect the player to this level, so we can find out which 
            // level the player is playing
            Player.Level = this;

            // create the deferred rendering instance.
            // this will start the rendering process and handle the light and draw buffers.
            deferredRender = new BDEDeferredRender(ref octree, ref lights);

            // Shares the game content manager's service provider but keeps its own asset cache, so
            // UnloadContent can release level assets without touching the game's.
            levelContentManager = new ContentManager(GalnoTroGame.ContentManager.ServiceProvider, "Content");

            InstanceList = new Dictionary<string, List<BDEPawn>>(50);
        }

        /// <summary>
        /// Level is set even when the object is already listed; apart from that, a duplicate
        /// changes nothing.
        /// </summary>
        public void AddGameObject(BDELevelObject Object)
        {
            Object.Level = this;

            if (!allLevelObjects.Contains(Object))
            {
                allLevelObjects.Add(Object);

                if (!(Object is BDEActor))
                {
                    if (Object is BDEPawn)
                    {
                        BDEPawn pawn = Object as BDEPawn;

                        if (!InstanceList.ContainsKey(pawn.AssetName))
                        {
                            List<BDEPawn> pawnList = new List<BDEPawn>(100);
                            InstanceList.Add(pawn.AssetName, pawnList);
                        }
                    }

                }


                // After loading, a new pawn gets its content before it enters the octree, the same
                // order LoadContent uses. Until the octree is first distributed, the pawn is
                // skipped here, since Distribute gathers it from allLevelObjects.
                if (Loaded && Object is BDEPawn)
                {
                    BDEPawn pawn = (BDEPawn)Object;
                    pawn.LoadContent();
                    if (octree.InitiallyDistributed)
                    {
                        octree.AddPawn(ref pawn);
                    }

                }

                // Stagger groups go round robin. With StaggerAmount 3, successive actors get 0, 1,
                // 2, 0, and so on, so each one updates every third frame; with the default 1,
                // every actor gets 0.
                if (Object is BDEActor)
                {
                    ((BDEActor)Object).StaggerGroupID = StaggerCounter;
                    StaggerCounter++;

                    if (StaggerCounter >= StaggerAmount)
                        StaggerCounter = 0;
                }
            }
        }

        /// <summary>
        /// Acts only on listed objects that belong to this level. Unloading and octree removal
        /// happen only while the level is loaded; before that, the object is just dropped from the
        /// list.
        /// </summary>
        public void RemoveGameObject(BDELevelObject Object)
        {
            if (Object.Level == this)
            {
                if (allLevelObjects.Contains(Object))
                {
                    allLevelObjects.Remove(Object);

                    if (Loaded && Object is BDEPawn)
                    {
                        BDEPawn pawn = (BDEPawn)Object;
                        pawn.UnloadContent();
                        octree.RemovePawn(ref pawn);
                    }


                }
            }
        }

        /* Lights */

        public void AddLight(BDELight light)
        {
            lights.Add(light);
        }

        /* Billboards */

        public void AddBillboard(BDEBillboard billboard)
        {
            billboards.Add(billboard);
        }

        /* Particles */

        public void AddParticle(BDEParticle particle)
        {
            // A particle added after loading gets its content here; an earlier one is loaded by
            // LoadContent. Initialize runs in both cases, after any content load.
            particles.Add(particle);
            if (Loaded)
            {
                particle.LoadContent(this);
            }
            particle.Initialize();
        }

        /// <summary>
        /// The AABB at newPosition is the broad-phase box, and the volume matching boundingType is
        /// the precise test; a type outside the three cases leaves that volume null.
        /// </summary>
        public bool CheckForCollisions(BDELevelObject objectToTest, ref Vector3 newPosition, ref List<BDECollisionResult> collResults)
        {
            object objectToTestBoundingVolume = null;

            BoundingBox objectToTestAABB = objectToTest.GetAABoundingBox(newPosition);

            switch (objectToTest.boundingType)
            {
                case BDELevelObject.BoundingType.Sphere:
                    objectToTestBoundingVolume = objectToTest.GetBoundingSphere(newPosition);
                    break;

                case BDELevelObject.BoundingType.AxisAlignedBox:
                    objectToTestBoundingVolume = objectToTestAABB;
                    break;

                case BDELevelObject.BoundingType.ObjectAlignedBox:
                    objectToTestBoundingVolume = objectToTest.GetOOBoundingBox(newPosition);
                    break;
            }

            if (octree.CheckForCollisions(objectToTest.GetAABoundingBox(newPosition),
                                        objectToTest.boundingType,
                                        objectToTestBoundingVolume,
                                        ref collResults, true, false))
            {
                // cull the array in case the object we are moving is in it.

                for (int i = 0; i < collResults.Count; i++)
                {
                    // The moving object can show up in its own results, so the first entry with
                    // its Identifier is removed. The result is true only if another object
                    // remains.
                    if (collResults[i].CollisionObject.Identifier == objectToTest.Identifier)
                    {
                        collResults.RemoveAt(i);
                        break;
                    }
                }

                return collResults.Count > 0;

            }

            return false;
        }

        public bool CheckForCollisions(BDELevelObject.BoundingType type, object BoundingObject, ref List<BDECollisionResult> results)
        {
            return octree.CheckForCollisions(type, BoundingObject, ref results);
        }

        /// <summary>
        /// Draws the level through the deferred renderer.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;

            // Objects fill the deferred buffers first, lights are drawn against them next, blended
            // particles and billboards go over the lit scene, and post-processing runs last.
            deferredRender.DrawObjects(ref gameTime, CurrentDrawStagger, InstanceList);
            deferredRender.DrawLights(ref gameTime, allLevelObjects, CurrentDrawStagger);

            // Draw the objects with blended objects (normal particle effects).
            deferredRender.DrawBlendedObjects(particles, billboards, gameTime);

            // Draw the post-process effects over top of the scene.
            deferredRender.DrawPostProcess(gameTime);
        }

        /// <summary>
        /// Returns the angle in radians, from 0 to π. The parameters are struct copies, so
        /// normalizing them leaves the caller's vectors unchanged. The clamp stops rounding from
        /// pushing the dot product past ±1, where Acos returns NaN. Example: (1,0,0) and (0,2,0)
        /// have dot 0 after normalizing, giving π/2.
        /// </summary>
        public float UnsignedAngleBetweenTwoV3(Vector3 v1, Vector3 v2)
        {
            v1.Normalize();
            v2.Normalize();

            return (float)Math.Acos(MathHelper.Clamp(Vector3.Dot(v1, v2), -1f, 1f));
        }

        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            if (!Loaded)
                return;

            GamePadState padState = input.CurrentGamePadStates[0];

            if (allLevelObjects == null)
                return;

            for (int i = 0; i < allLevelObjects.Count; i++)
            {
                if (allLevelObjects[i].IsAlive)
                {
                    if (allLevelObjects[i] is BDEPlayer)
                        ((BDEPlayer)allLevelObjects[i]).HandleInput(input, gameTime);

                    // UnloadContent sets allLevelObjects to null; if that happens during a
                    // player's input handling, this ends the loop before the next index is read.
                    if (allLevelObjects == null)
                        return;
                }


            }
        }

        /// <summary>
        /// Loaded is set first, so objects added while others load are loaded immediately by
        /// AddGameObject and AddParticle. Each collection is iterated through a copy, so such
        /// additions neither break enumeration nor get loaded twice.
        /// </summary>
        public override void LoadContent()
        {
            // set the loaded flag
            Loaded = true;

            deferredRender.LoadContent(this);

            GraphicsDevice device = GalnoTroGame.GraphicsDeviceService.GraphicsDevice;

            debugDraw = new DebugDraw(device);

            // call Pawn.LoadContent;
            List<BDELevelObject> tempList = new List<BDELevelObject>(allLevelObjects);
            foreach (BDELevelObject Object in tempList)
            {
                if (Object is BDEPawn)
                {
                    ((BDEPawn)Object).LoadContent();
                }
            }

            List<BDEParticle> tempParticleList = new List<BDEParticle>(particles);
            foreach (BDEParticle particle in tempParticleList)
            {
                particle.LoadContent(this);
            }

            // load up the Octree                              
            List<BDEPawn> worldPawns = new List<BDEPawn>();
            // Reads allLevelObjects rather than the copy, so pawns added during loading are
            // distributed too.
            foreach (BDELevelObject levelObject in allLevelObjects)
            {
                if (levelObject is BDEPawn)
                    worldPawns.Add((BDEPawn)levelObject);
            }

            octree.Distribute(ref worldPawns);


            List<BDEBillboard> tempBillboards = new List<BDEBillboard>(billboards);
            foreach (BDEBillboard billboard in tempBillboards)
            {
                billboard.LoadContent(this);
            }

            List<BDELight> tempLights = new List<BDELight>(lights);
            foreach (BDELight light in tempLights)
            {
                light.LoadContent();
            }

            octree.LoadContent();
        }

        /// <summary>
        /// The renderer is unloaded first, then each collection's items are unloaded and the
        /// collection cleared, and finally the references are nulled and the content manager
        /// unloaded.
        /// </summary>
        public override void UnloadContent()
        {
            deferredRender.UnloadContent();

            // mark this screen as exiting.

            IsExiting = true;

            Loaded = false;

            // unload the world
            for (int i = allLevelObjects.Count - 1; i >= 0; i--)
            {
                // Pawns are unloaded in place, back to front, and the list is cleared afterwards
                // in one step.
                BDELevelObject Object = allLevelObjects[i];

                if (Object is BDEPawn)
                {
                    ((BDEPawn)Object).UnloadContent();
                }
            }

            allLevelObjects.Clear();

            foreach (BDEParticle particle in particles)
            {
                particle.UnloadContent();
            }

            particles.Clear();

            foreach (BDELight light in lights)
            {
                light.UnloadContent();
            }

            lights.Clear();

            foreach (BDEBillboard billboard in billboards)
            {
                billboard.UnloadContent();
            }

            billboards.Clear();

            octree.UnloadContent();

            deferredRender = null;
            octree = null;
            navMesh = null;

            allLevelObjects = null;
            InstanceList = null;
            lights = null;
            billboards = null;
            Player = null;

            levelContentManager.Unload();

        }

        /// <summary>
        /// Nothing updates while another screen has focus, and the stagger counters do not advance
        /// either, so the actor rotation resumes where it stopped.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (otherScreenHasFocus)
                return;

            for (int i = 0; i < allLevelObjects.Count; i++)
            {
                if (allLevelObjects[i].IsAlive)
                {
                    // Players are checked first and update every frame. Actors update only in
                    // their stagger group, and other pawns update every frame.
                    if (allLevelObjects[i] is BDEPlayer)
                        ((BDEPawn)allLevelObjects[i]).Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                    else if (allLevelObjects[i] is BDEActor)
                    {
                        BDEActor Actor = (BDEActor)allLevelObjects[i];
                        if (Actor.StaggerGroupID == CurrentStagger)
                            Actor.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                    }
                    else if (allLevelObjects[i] is BDEPawn)
                        ((BDEPawn)allLevelObjects[i]).Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                }
            }

            for (int i = 0; i < lights.Count; i++)
            {
                if (lights[i].IsAlive)
                {
                    lights[i].Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                }
            }

            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i].IsAlive)
                {
                    particles[i].Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                }
            }

            for (int i = 0; i < billboards.Count; i++)
            {
                if (billboards[i].IsAlive)
                {
                    billboards[i].Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                }
            }

            GalnoTroGame.AudioEngine.Update();

            // Both counters wrap. With StaggerAmount 1, CurrentStagger stays 0, so every actor
            // updates each frame.
            CurrentStagger++;

            if (CurrentStagger >= StaggerAmount)
                CurrentStagger = 0;

            CurrentDrawStagger++;

            if (CurrentDrawStagger >= DrawStaggerAmount)
                CurrentDrawStagger = 0;

        }



    }
}
