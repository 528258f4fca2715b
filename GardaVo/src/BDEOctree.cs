/*
 * Builds and maintains the root of a spatial tree over the level's pawns and answers collision
 * queries against it. Distribute(ref scene) fills the root, sizes its box with Bounds and lets the
 * base class split it into leaves. After that, AddPawn, RemovePawn and the position-change handler
 * keep each pawn in the right leaf, rebuilding the whole tree when a pawn leaves the root box. A
 * query first culls candidate pawns by walking the tree with an axis-aligned box or the query
 * shape, then runs the exact per-pawn tests either inline or split across SplitVal background
 * workers. The workers share per-index lists, settings and events with the caller, so LoadContent
 * must start them before any query can succeed, and UnloadContent stops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace GardaVo
{
    // the intital octree object created on the level, subordinate to the 
    // octreeleaf class, since this class contains the world space box which
    // is then distributed into the leaves.
    
    public class BDEOctree : BDEOctreeLeaf
    {
        /// <summary>
        /// Number of collision workers and the length of every per-worker array; the constructor
        /// overwrites this initializer with 3 before any array is sized.
        /// </summary>
        private int SplitVal = 2;
        /// <summary>
        /// Created on the first Draw call made while DrawOctreeBoxes is set, and dropped by
        /// UnloadContent.
        /// </summary>
        private DebugDraw debugDraw;
        #region Collision Testing

        /// <summary>
        /// One helper per worker index; index 0 is also used by the culling pass and the inline
        /// path, both of which run on the calling thread.
        /// </summary>
        private BDECollisionHelper[] collisionHelpers;

        /// <summary>
        /// Scratch buffer for the eight corners of an oriented box or frustum, overwritten by each
        /// public CheckForCollisions call that converts one into an axis-aligned box.
        /// </summary>
        Vector3[] corners = new Vector3[8];

        /// <summary>
        /// One-element arrays handed to SetProcessorAffinity by CheckForCollisionsThreaded(object),
        /// chosen by worker index.
        /// </summary>
        private int[] hardwareThread1 = new int[] { 1 };
        private int[] hardwareThread3 = new int[] { 3 };
        private int[] hardwareThread4 = new int[] { 4 };
        private int[] hardwareThread5 = new int[] { 5 };

        // where the potential intersected objects for collision are stored
        private List<BDEPawn> culledDownPawnsClass;
        /// <summary>
        /// Candidate list for the shape-based overload; the box-culled overload uses
        /// culledDownPawnsClass, so the two overloads do not clear each other's candidates.
        /// </summary>
        private List<BDEPawn> culledDownPawnsClass2;
        
        /// <summary>
        /// Per-worker slice of the candidate list, filled by the caller before that worker's start
        /// event is set and read by that worker during its run.
        /// </summary>
        private List<BDEPawn>[] culledList;
        /// <summary>
        /// Per-worker output, cleared by the caller before each dispatch and merged into the
        /// caller's results after the wait.
        /// </summary>
        private List<BDECollisionResult>[] resultList;
        /// <summary>
        /// Per-worker query parameters; the caller writes them before setting the start event, and
        /// the worker reads them after it wakes.
        /// </summary>
        private CollSettings[] sets;
        /// <summary>
        /// Worker threads running CheckForCollisionsThreaded(object); created in the constructor,
        /// started by LoadContent and joined by UnloadContent.
        /// </summary>
        private Thread[] collThread;
        /// <summary>
        /// Manual-reset events: the caller sets startTests[i] to release worker i, which resets it
        /// itself; the worker sets testsComplete[i] when its run ends, and the caller resets it
        /// before the next dispatch.
        /// </summary>
        private ManualResetEvent[] startTests;
        private ManualResetEvent[] testsComplete;

        /// <summary>
        /// Set by LoadContent; until then the private CheckForCollisions returns false without
        /// testing, on the inline path as well.
        /// </summary>
        bool Loaded=false;
        /// <summary>
        /// Loop condition of every worker; cleared by UnloadContent so that each worker exits after
        /// its next wake-up.
        /// </summary>
        bool Live = true;


        #endregion

        #region State stuff for the object
        /// <summary>
        /// Set once Distribute(ref scene) has run; AddPawn places pawns only after this, so pawns
        /// added earlier are subscribed but not stored.
        /// </summary>
        public bool InitiallyDistributed;
        #endregion

        #region Draw Octree Boxes
        /// <summary>
        /// Draw does nothing unless this is true.
        /// </summary>
        public bool DrawOctreeBoxes;
        #endregion
        
        #region How we use the recursive methods

        /// <summary>
        /// Reused buffer that collects every pawn when AddPawn has to rebuild the tree.
        /// </summary>
        private List<BDEPawn> allPawns;
        #endregion 
        
        /// <summary>
        /// A single delegate instance added to each pawn's PositionOnChange, so every position
        /// change routes to PawnPositionChanged.
        /// </summary>
        private PositionChangedEventHandler positionChangeEvent;

        #region Constructors
        /// <summary>
        /// Starts the root with a default box, which Bounds later grows to enclose the scene; the
        /// threads are created here but not started.
        /// </summary>
        public BDEOctree() : base(new BoundingBox())
        {
            positionChangeEvent = new PositionChangedEventHandler(PawnPositionChanged);
            // All per-worker arrays below are sized from this value, so it must be assigned before
            // them.
            SplitVal = 3;
            culledDownPawnsClass = new List<BDEPawn>(300);
            culledDownPawnsClass2 = new List<BDEPawn>(300);
            allPawns = new List<BDEPawn>(300);
            culledList = new List<BDEPawn>[SplitVal];
            resultList = new List<BDECollisionResult>[SplitVal];
            collisionHelpers = new BDECollisionHelper[SplitVal];
            sets = new CollSettings[SplitVal];
            collThread = new Thread[SplitVal];
            startTests = new ManualResetEvent[SplitVal];
            testsComplete = new ManualResetEvent[SplitVal];
            for (int i = 0; i < SplitVal; i++)
            {
                culledList[i] = new List<BDEPawn>(300);
                resultList[i] = new List<BDECollisionResult>(300);
                collisionHelpers[i] = new BDECollisionHelper();
                
                sets[i] = new CollSettings();
                // Each worker picks its events by Index as soon as it starts, so it is set here,
                // before the first query.
                sets[i].Index = i;
                // Every worker runs the same loop; which lists, events and helper it uses depends
                // only on the Index in the CollSettings passed at Start.
                collThread[i] = new Thread(CheckForCollisionsThreaded);
                startTests[i] = new ManualResetEvent(false);
                testsComplete[i] = new ManualResetEvent(false);
                collThread[i].Name = "Collision Thread " + i;
                // Background threads do not keep the process alive if UnloadContent is never
                // called.
                collThread[i].IsBackground = true;
            }
        }
        
        #endregion

        #region LoadContent
        
        /// <summary>
        /// Starts each worker with its own settings object and only then marks the tree loaded; it
        /// must run once, because a started thread cannot be started again.
        /// </summary>
        public void LoadContent()
        {
            for (int i = 0; i < SplitVal; i++)
            {
                collThread[i].Start(sets[i]);
            }
            Loaded = true;
        }
        #endregion

        #region Bounds
        /// <summary>
        /// Grows ContainerBox to enclose the root's own pawns and pads it by 10 units on every
        /// side. The merge starts from the current box, so the result always encloses the previous
        /// box; on the first call that is the default box from the constructor, so the origin is
        /// included. Example: one pawn box (5,5,5)-(6,6,6) merged with the default box gives
        /// (0,0,0)-(6,6,6), padded to (-10,-10,-10)-(16,16,16).
        /// </summary>
        public void Bounds()
        {
            foreach (BDEPawn pawn in ContainedObjects.Values)
            {
                ContainerBox = BoundingBox.CreateMerged(ContainerBox, pawn.AABoundingBox);
            }
            float offset = 10.0f;
            Vector3 v = new Vector3(offset, offset, offset);
            // Writes the field directly because BoundingBox is a struct and the ContainerBox
            // property returns a copy.
            containerBox.Min -= v;
            containerBox.Max += v;
        }
        #endregion

        #region Distribute
        /// <summary>
        /// Rebuilds the root's contents from scene. Each pawn gets the position handler and is
        /// stored once per identifier with the root as its leaf; then the box is sized and the base
        /// Distribute pushes pawns down into child leaves. When called from AddPawn, CleanLeaf has
        /// already removed the old children.
        /// </summary>
        public void Distribute(ref List<BDEPawn> scene)
        {
            ContainedObjects.Clear();
            foreach (BDEPawn pawn in scene)
            {
                pawn.ClearPositionSubscribers();
                pawn.PositionOnChange += positionChangeEvent;
                    // With a repeated identifier, the first pawn is kept and the later one is only
                    // subscribed.
                    if (!ContainedObjects.ContainsKey(pawn.Identifier))
                    {
                        ContainedObjects.Add(pawn.Identifier, pawn);
                        pawn.MyLeaf = this;
                    }
            }
            // Bounds runs first because Split divides ContainerBox, so the box must already
            // enclose every pawn.
            Bounds();
            Distribute();
            InitiallyDistributed = true;
        }
        #endregion

        #region Add Pawn
        /// <summary>
        /// Subscribes the pawn and files it in the deepest leaf whose box fully contains the pawn's
        /// box. A pawn whose box leaves the root box triggers a full rebuild, which also grows the
        /// root box.
        /// </summary>
        public void AddPawn(ref BDEPawn pawn)
        {
            pawn.ClearPositionSubscribers();
            pawn.PositionOnChange += positionChangeEvent;
            BoundingBox box = pawn.AABoundingBox;
            float dist = Vector3.Distance(box.Min, box.Max);
            // A NaN distance means the box has a NaN coordinate that no containment test could
            // place, and before the initial distribution there is no tree to place into; in both
            // cases the pawn stays subscribed but is not stored.
            if (float.IsNaN(dist) || !InitiallyDistributed)
            {
                return;
            }
            if (ContainerBox.Contains(box) == ContainmentType.Contains)
            {
                AddPawnToLeaf(ref pawn);
            }
            else
            {
                // were going to need to debulk the octree, but we still need to keep all the information
                // on the contained objects, and distribute the new object, luckily this library makes this easy

                allPawns.Clear();
                // The override clears allPawns and collects every pawn from the root down, so
                // after the new pawn is appended the list holds the whole scene.
                GetAllContainedObjects(ref allPawns);
                allPawns.Add(pawn);
                // Drops all child leaves and the root's own pawns; Distribute then refills the
                // root from the collected list and recomputes Bounds to include the new pawn.
                CleanLeaf();
                Distribute(ref allPawns);
            }
        }
        #endregion

        #region Position Changed
        /// <summary>
        /// Handler for PositionOnChange: only pawns are moved and other level objects are ignored.
        /// Each moved pawn is re-filed through UpdateObject, which resubscribes it through AddPawn.
        /// </summary>
        protected void PawnPositionChanged(BDELevelObject levelObject)
        {
            if (levelObject is BDEPawn)
            {
                BDEPawn pawn = levelObject as BDEPawn;
                UpdateObject(ref pawn);
            }
        }
        #endregion

        #region GetAllContainedObjects
        /// <summary>
        /// Clears the list first so the root call returns exactly the tree's pawns; the base
        /// recursion then appends them node by node, depth first.
        /// </summary>
        protected override void GetAllContainedObjects(ref List<BDEPawn> allObjects)
        {
            allObjects.Clear();
            base.GetAllContainedObjects(ref allObjects);
        }
        #endregion

        #region Remove Pawn (Old)
        /// <summary>
        /// Unsubscribes the pawn from position changes, then searches the tree from the root for
        /// its identifier.
        /// </summary>
        public override void RemovePawnOld(ref BDEPawn pawn)
        {
            pawn.ClearPositionSubscribers();
            base.RemovePawnOld(ref pawn);
        }
        #endregion

        #region Update Object
        /// <summary>
        /// Moves a pawn to the leaf matching its current box. Removal comes first so the pawn is
        /// never in two leaves, and so the Dictionary.Add in AddPawnToLeaf does not find the
        /// identifier already stored at the same leaf.
        /// </summary>
        public void UpdateObject(ref BDEPawn pawn)
        {
            RemovePawn(ref pawn);
            AddPawn(ref pawn);
        }
        #endregion

        #region RemovePawnFromLeaf
        /// <summary>
        /// You should use this one to remove pawns, as it is more efficient than the old version. It was used to remove 
        /// objects from the top of the octree all the way done to the leaf, where the pawn was. 
        /// </summary>
        /// <param name="pawn"></param>
        public void RemovePawn(ref BDEPawn pawn)
        {
            // MyLeaf lets removal go straight to the owning leaf without searching the tree; when
            // it is null nothing happens.
            if (pawn.MyLeaf != null)
            {
                pawn.MyLeaf.ContainedObjects.Remove(pawn.Identifier);
                pawn.MyLeaf = null;
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws every leaf's box as a wire box with the active camera's view and projection, and
        /// only while DrawOctreeBoxes is set.
        /// </summary>
        public void Draw()
        {
            if (!DrawOctreeBoxes)
            {
                return;
            }
            if (debugDraw == null)
            {
                debugDraw = new DebugDraw(GalnoTroGame.GraphicsDeviceService.GraphicsDevice);
            }
            debugDraw.Begin(GalnoTroGame.ActiveCamera.View, GalnoTroGame.ActiveCamera.Projection);
            // The base recursion draws this box and then every child's box, between Begin and End.
            Draw(ref debugDraw);
            debugDraw.End();
        }

        #endregion

        #region Collision

        /// <summary>
        /// Uses a axis aligned box to pick out targetted objects for the collision initial collision 
        /// functions. 
        /// </summary>
        /// <param name="basicBoxForInitialCull"></param>
        /// <param name="type"></param>
        /// <param name="BoundingObject"></param>
        /// <param name="results"></param>
        /// <param name="ReturnPhysicsData"></param>
        /// <returns></returns>
        public bool CheckForCollisions(BoundingBox basicBoxForInitialCull,
            BDELevelObject.BoundingType type, object BoundingObject, 
            ref List<BDECollisionResult> results, bool ReturnPhysicsData, bool UseAABoxOnly)
        {
            // The broad phase culls with basicBoxForInitialCull as an axis-aligned box, not with
            // the query shape, so a caller can cull with a box that encloses the shape. The narrow
            // phase then tests the shape given by type and BoundingObject, and shadow-caster
            // filtering is off.
            results.Clear();
            culledDownPawnsClass.Clear();
            BDELevelObject.BoundingType cullingType = 
                BDELevelObject.BoundingType.AxisAlignedBox;
            
            // Collects live pawns from every leaf whose box intersects the cull box, using helper
            // 0 on the calling thread.
            GetPotentialCollisionObjects(ref culledDownPawnsClass, 
                ref cullingType, basicBoxForInitialCull,
                ref collisionHelpers[0], false);
            
            // Returns false when nothing collides, when LoadContent has not run, or for a NaN
            // frustum or oriented box.
            return CheckForCollisions(ref culledDownPawnsClass, ref type, ref BoundingObject,
                ReturnPhysicsData, ref results, UseAABoxOnly);
        }

        /// <summary>
        /// More generic version of the above, just defaults the frustum and Axis aligned box where required.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="BoundingObject"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        public bool CheckForCollisions(BDELevelObject.BoundingType type,
            object BoundingObject, ref List<BDECollisionResult> results)
        {
            // Asks for physics data, keeps all pawns whether or not they cast shadows, and tests
            // each pawn by its own bounding type.
            return CheckForCollisions(type, BoundingObject, true, 
                ref results,false, false);
        }
        #endregion
        
        #region Check For Collisions (the potentially heavy lifting function)

        /// <summary>
        /// Culls the tree with a shape derived from the query, then runs the exact tests with the
        /// query itself. For culling, an oriented box or frustum is replaced by the axis-aligned
        /// box through its eight corners, which encloses it, so no leaf touching the shape is
        /// skipped. Spheres, boxes and rays cull with themselves.
        /// </summary>
        public bool CheckForCollisions(BDELevelObject.BoundingType type,
            object BoundingObject, bool ReturnPhysicsData,
            ref List<BDECollisionResult> results, bool filterOutNonShadowCasters, 
            bool UseAABoxOnly)
        {
            
            results.Clear();
            culledDownPawnsClass2.Clear();
            BDELevelObject.BoundingType boxType;
            object tempObject;
            if (type == BDELevelObject.BoundingType.ObjectAlignedBox)
            {
                boxType = BDELevelObject.BoundingType.AxisAlignedBox;
                BDEObjectOrientedBoundingBox obb = 
                    ((BDEObjectOrientedBoundingBox)BoundingObject);
                
                tempObject = BoundingBox.CreateFromPoints(obb.GetCorners(corners));                
            }
            else if (type == BDELevelObject.BoundingType.Frustum)
            {
                boxType = BDELevelObject.BoundingType.AxisAlignedBox;
                ((BoundingFrustum)BoundingObject).GetCorners(corners); 
                // BoundingFrustum.GetCorners fills the eight-element buffer, which
                // CreateFromPoints then encloses.
                tempObject = BoundingBox.CreateFromPoints(corners); 
              
            }
            else
            {
                boxType = type;
                tempObject = BoundingObject;

            }
            // filterOutNonShadowCasters applies only here, in the broad phase: pawns that do not
            // cast shadows never reach the exact tests.
            GetPotentialCollisionObjects(ref culledDownPawnsClass2, ref boxType, tempObject,
                ref collisionHelpers[0], filterOutNonShadowCasters);
            // type and BoundingObject are the original query here, not the culling box.
            return CheckForCollisions(ref culledDownPawnsClass2, ref type,
                ref BoundingObject, ReturnPhysicsData, ref results, UseAABoxOnly);
        }

        

        /// <summary>
        /// Runs the exact tests on the candidates, inline when threading is suppressed and
        /// otherwise spread over the workers, and gathers the hits into results. Returns true if
        /// any result was gathered.
        /// </summary>
        private bool CheckForCollisions(
            ref List<BDEPawn> culledDownPawns, ref BDELevelObject.BoundingType type, 
            ref object BoundingObject, bool ReturnPhysicsData,
            ref List<BDECollisionResult> results, bool UseAABoxOnly)
        {
            if (!Loaded)
            {
                return false;
            }

            // A NaN plane distance or center marks a degenerate shape; such queries are answered
            // with false without testing.
            if (type == BDELevelObject.BoundingType.Frustum && 
                float.IsNaN(((BoundingFrustum)BoundingObject).Near.D)) {
                return false;
            }

            if (type == BDELevelObject.BoundingType.ObjectAlignedBox &&
                float.IsNaN(((BDEObjectOrientedBoundingBox)BoundingObject).Center.X)) { 
                return false;
            }



            if (BoundingObject == null)
            {
                return false;
            }
            
            // The inline path runs on the calling thread with helper 0, so exceptions surface at
            // the caller instead of inside a worker.
            if (GalnoTroGame.SuppressThreading)
            {
                // helpful to see errors, if needed.
                results.Clear();
                CheckForCollisionsThreaded(ref culledDownPawns, ref type, ref BoundingObject,
                                           ReturnPhysicsData, ref results, ref collisionHelpers[0], 
                                           UseAABoxOnly);
            }
            else
            {
                // Each iteration hands worker i a contiguous slice of the candidates and releases
                // it. A worker may start before later slices are built, since it reads only its
                // own slice.
                for (int i = 0; i < SplitVal; i++)
                {
                    culledList[i].Clear();
                    // Each slice is Count / SplitVal long and the last slice also takes the
                    // remainder. Example with 10 candidates and 3 workers: slices 0-3, 3-6 and
                    // 6-10. With 2 candidates the slice size is 0, so the first two slices are
                    // empty and the last gets both.
                    int startIndex = i * (culledDownPawns.Count / SplitVal);
                    int endIndex = Math.Min(culledDownPawns.Count,
                                            ((culledDownPawns.Count / SplitVal) * (i + 1)));
                    if (i == SplitVal - 1)
                    {
                        endIndex = culledDownPawns.Count;
                    }
                    for (int objIndex = startIndex; objIndex < endIndex; objIndex++)
                    {
                        culledList[i].Add(culledDownPawns[objIndex]);
                    }

                    // The result list and completion event are reset before the start event is
                    // set, so a worker that starts at once cannot have its output or its signal
                    // wiped.
                    resultList[i].Clear();
                    testsComplete[i].Reset();

                    // The settings are written before Set, so the worker reads this query's
                    // parameters when it wakes.
                    sets[i].Index = i;
                    sets[i].Type = type;
                    sets[i].ReturnPhysicsData = ReturnPhysicsData;
                    sets[i].BoundingObject = BoundingObject;
                    sets[i].UseAABoxOnly = UseAABoxOnly;

                    startTests[i].Set();
                    
                }
  
                // After 3 seconds the results gathered so far are merged below, so they may be
                // partial. Threads cannot be aborted on .NET, so a slow worker finishes later.
                WaitHandle.WaitAll(this.testsComplete, 3000);
                
                // Results are appended in worker order, so the output follows slice order and,
                // within each slice, candidate order.
                for (int i = 0; i < SplitVal; i++)
                {
                    for (int j = 0; j < resultList[i].Count; j++)
                    {
                        results.Add(resultList[i][j]);
                    }
                }
            }
            // On the threaded path, the count covers whatever the workers had added when the wait
            // ended.
            return results.Count > 0;

        }

        /// <summary>
        /// Parameter block for one worker; the same instance is reused for every query on that
        /// worker index.
        /// </summary>
        private class CollSettings
        {
            public int Index;
            public BDELevelObject.BoundingType Type;
            public object BoundingObject;
            public bool ReturnPhysicsData;
            public bool UseAABoxOnly;
        }

        /// <summary>
        /// Body of each worker thread: picks an affinity by index, then loops, waiting on its start
        /// event, running the exact tests on its slice into its result list, and signalling
        /// completion. It leaves the loop when Live is false after a wake-up.
        /// </summary>
        private void CheckForCollisionsThreaded(object o)
        {
            CollSettings set = (CollSettings)o;
            int[] aff;

            // Indices 0, 1 and 2 get their own affinity arrays; any higher index shares the array
            // used by index 0.
            if (set.Index == 0)
            { 
                aff = hardwareThread3;
            }
            else if (set.Index == 1) 
            {
                aff = hardwareThread4;
            }
            else if (set.Index == 2)
            {
                aff = hardwareThread5;
            
            }
            else
            {
                aff = hardwareThread3;
            }


            Thread.CurrentThread.SetProcessorAffinity(aff);
            

            while (Live)
            {
                // Blocks until the caller or UnloadContent sets this worker's start event; the
                // reset makes the next WaitOne block again, because the event is manual-reset.
                startTests[set.Index].WaitOne();
                startTests[set.Index].Reset();
                try
                {
                    CheckForCollisionsThreaded(ref culledList[set.Index], ref set.Type, ref set.BoundingObject,
                                                   set.ReturnPhysicsData,
                                                   ref resultList[set.Index], ref collisionHelpers[set.Index], 
                        set.UseAABoxOnly);
                }
                finally
                {
                    // Signalled in finally so the caller's wait is released even when a test
                    // throws.
                    testsComplete[set.Index].Set();
                }
            }
        }

        /// <summary>
        /// Exact per-pawn tests: for each candidate, the query shape named by type is tested
        /// against the pawn's shape with collisionHelper, and every hit becomes a
        /// BDECollisionResult appended to results. The list is not cleared here; callers clear it
        /// first.
        /// </summary>
        private bool CheckForCollisionsThreaded(
           ref List<BDEPawn> culledDownPawns, ref BDELevelObject.BoundingType type, 
           ref object BoundingObject, bool ReturnPhysicsData,
           ref List<BDECollisionResult> results, ref BDECollisionHelper collisionHelper,
            bool UseAABoxOnly)
        {
            #region Initial Checks

            // Starts as the helper's own frustum and is replaced by the query frustum in the
            // frustum case.
            BoundingFrustum objFrusTest = collisionHelper.frustum1;
            Ray ray;
            BoundingSphere sphere;
            BoundingSphere otherSphere;
            BoundingBox bBox;
            BoundingBox otherBox;
            BDEObjectOrientedBoundingBox oobb;
            BDEObjectOrientedBoundingBox otherOobb;
            
            if (BoundingObject == null)
            {
                return false;
            }
            #endregion
            #region For Each Culled Object
            for (int i = 0; i < culledDownPawns.Count; i++)
            {
                BDEPawn pawn = culledDownPawns[i];
                // Null, dead and unloaded pawns are skipped; culling checks IsAlive but not
                // Loaded, so unloaded pawns can reach this list.
                if (pawn == null || !pawn.IsAlive || !pawn.Loaded) { continue; }
                bool Coll = false;
                CollisionData colData = new CollisionData();

                BDELevelObject.BoundingType pawnBoundingType = pawn.boundingType;
                // With UseAABoxOnly, every pawn is tested as its axis-aligned box, whatever its
                // own bounding type.
                if (UseAABoxOnly)
                {
                    pawnBoundingType = BDELevelObject.BoundingType.AxisAlignedBox;
                }
                // The outer switch is on the query shape and the inner one on the pawn's shape. A
                // pair with no case, such as a pawn typed as Ray or Frustum, leaves Coll false.
                switch (type)
                {
                        #region Ray Tests
                    case BDELevelObject.BoundingType.Ray:
                        switch (pawnBoundingType)
                        {
                            case BDELevelObject.BoundingType.Sphere:
                                ray = (Ray)BoundingObject;
                                sphere = pawn.BoundingSphere;
                                Coll = collisionHelper.GetIntersection(ref ray, 
                                    ref sphere, out colData);
                                break;
                            case BDELevelObject.BoundingType.AxisAlignedBox:
                                ray = (Ray)BoundingObject;
                                bBox = pawn.AABoundingBox;
                                Coll = collisionHelper.GetIntersection(ref ray, 
                                    ref bBox, out colData);

                                break;
                            case BDELevelObject.BoundingType.ObjectAlignedBox:
                                ray = (Ray)BoundingObject;
                                oobb = pawn.OOBoundingBox;
                                Coll = collisionHelper.GetIntersection(ref ray, ref oobb, 
                                    out colData);
                                break;
                        }
                        break;
                        #endregion
                        #region Sphere Tests
                    case BDELevelObject.BoundingType.Sphere:
                        switch (pawnBoundingType)
                        {
                            case BDELevelObject.BoundingType.AxisAlignedBox:
                                bBox = pawn.AABoundingBox;
                                sphere = (BoundingSphere)BoundingObject;
                                Coll = collisionHelper.GetIntersection(ref sphere, ref bBox,
                                    out colData);
                                break;
                            case BDELevelObject.BoundingType.Sphere:
                                sphere = (BoundingSphere)BoundingObject;
                                otherSphere = pawn.BoundingSphere;
                                Coll = collisionHelper.GetIntersection(ref sphere, ref otherSphere,
                                    out colData);
                                break;
                            case BDELevelObject.BoundingType.ObjectAlignedBox:
                                sphere = (BoundingSphere)BoundingObject;
                                oobb = pawn.OOBoundingBox;
                                Coll = collisionHelper.GetIntersection(ref sphere, ref oobb,
                                    out colData);
                                break;
                        }
                        break;
                        #endregion
                        #region AABB Tests
                    case BDELevelObject.BoundingType.AxisAlignedBox:
                        switch (pawnBoundingType)
                        {
                            case BDELevelObject.BoundingType.AxisAlignedBox:
                                bBox = (BoundingBox)BoundingObject;
                                otherBox = pawn.AABoundingBox;
                                Coll = collisionHelper.GetIntersection(ref bBox, ref otherBox,
                                    out colData);
                                break;
                            case BDELevelObject.BoundingType.Sphere:
                                sphere = pawn.BoundingSphere;
                                bBox = (BoundingBox)BoundingObject;
                                Coll = collisionHelper.GetIntersection(ref sphere, ref bBox, out colData);
                                // In this pair, and in the box-versus-oriented-box,
                                // oriented-box-versus-sphere and oriented-box-versus-oriented-box
                                // pairs, the helper's normal is negated on a hit; every other pair
                                // keeps the helper's sign.
                                if (Coll)
                                {
                                    colData.Normal = colData.Normal * -1.0f;
                                }
                                break;
                            case BDELevelObject.BoundingType.ObjectAlignedBox:
                                bBox = (BoundingBox)BoundingObject;
                                oobb = pawn.OOBoundingBox;
                                Coll = collisionHelper.GetIntersection(ref bBox, ref oobb,
                                    ReturnPhysicsData, out colData);
                                if (Coll)
                                {
                                    colData.Normal = colData.Normal * -1.0f;
                                }
                                break;
                        }
                        break;
                        #endregion
                        #region OO Box Tests
                    case BDELevelObject.BoundingType.ObjectAlignedBox:
                        switch (pawnBoundingType)
                        {
                            case BDELevelObject.BoundingType.AxisAlignedBox:
                                bBox = pawn.AABoundingBox;
                                oobb = (BDEObjectOrientedBoundingBox)BoundingObject;
                                Coll = collisionHelper.GetIntersection(ref bBox, ref oobb,
                                    ReturnPhysicsData,
                                    out colData);
                                break;
                            case BDELevelObject.BoundingType.Sphere:
                                sphere = pawn.BoundingSphere;
                                oobb = (BDEObjectOrientedBoundingBox)BoundingObject;
                                Coll = collisionHelper.GetIntersection(ref sphere, ref oobb,
                                    out colData);
                                if (Coll)
                                {
                                    colData.Normal = colData.Normal * -1.0f;
                                }
                                break;
                            case BDELevelObject.BoundingType.ObjectAlignedBox:
                                oobb = (BDEObjectOrientedBoundingBox)BoundingObject;
                                otherOobb = pawn.OOBoundingBox;
                                Coll = collisionHelper.GetIntersection(ref oobb, ref otherOobb,
                                    ReturnPhysicsData,
                                    out colData);
                                if (Coll)
                                {
                                    colData.Normal = colData.Normal * -1.0f;
                                }
                                break;

                        }
                        break;
                        #endregion
                        #region Frustum Tests
                    case BDELevelObject.BoundingType.Frustum:
                        // The cast happens before the pawn switch, so objFrusTest is the query
                        // frustum for all three pawn types.
                        objFrusTest =  (BoundingFrustum)BoundingObject;
                        switch (pawnBoundingType)
                        {
                            case BDELevelObject.BoundingType.Sphere:
                                sphere = pawn.BoundingSphere;

                                Coll = collisionHelper.GetIntersectionNew(ref objFrusTest,
                                    ref sphere, out colData);
                                break;
                            case BDELevelObject.BoundingType.AxisAlignedBox:
                                bBox = pawn.AABoundingBox;                                
                                Coll = collisionHelper.GetIntersectionNew(ref objFrusTest, ref bBox,
                                    out colData);
                                break;
                            case BDELevelObject.BoundingType.ObjectAlignedBox:
                                oobb = pawn.OOBoundingBox;
                                Coll = collisionHelper.GetIntersection(ref objFrusTest, ref oobb, 
                                    out colData);
                                break;

                        }
                        break;
                        #endregion
                }
                if (Coll)
                {
                    // The normal is made unit length before it is copied into the result along
                    // with the hit location, depth and containment flag.
                    colData.Normal.Normalize();
                    BDECollisionResult result = new BDECollisionResult();
                    result.CollisionNormal = colData.Normal;
                    result.CollisionObject = pawn;
                    result.CollisionPosition = colData.Location;
                    result.CollisionDepth = colData.Depth;
                    result.Contains = colData.Contains;
                    results.Add(result);
                }
            }
            #endregion
            // True exactly when results has any entries.
            if (results.Count == 0)  { return false; }
            return true;
        }
        
        #endregion

        /// <summary>
        /// Shuts down the workers and releases the per-worker state; after this the instance cannot
        /// run threaded queries.
        /// </summary>
        public void UnloadContent()
        {
            // Stops the loops: each started worker is woken for a last run and joined before the
            // arrays it reads are nulled. The nulled arrays make later queries unusable.
            Live = false;

            for (int i = 0; i < SplitVal; i++)
            {
                // Only started workers are woken and joined; a worker that was never started is
                // still not alive and needs no signal.
                if (collThread[i].IsAlive)
                {
                    startTests[i].Set();
                    collThread[i].Join();
                }
                // The events are closed only after Join, so no worker is still waiting on them or
                // setting them.
                startTests[i].Close();
                testsComplete[i].Close();
            }
            // Draw recreates the debug drawer if drawing continues.
            debugDraw = null;
            collisionHelpers = null;
            culledDownPawnsClass = null;
            culledDownPawnsClass2 = null;
            culledList = null;
            resultList = null;
            sets = null;
        }
    }
}
