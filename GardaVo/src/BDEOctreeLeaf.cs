/*
 * Implements one node of the spatial tree. Each node keeps its own pawns in a dictionary keyed by
 * identifier and, once split, has eight children covering the octants of its box, or four covering
 * the X-Z quadrants when ForceQuadTree is set. Distribute splits a node holding more than ten
 * pawns and moves each live pawn into the first child whose box fully contains it, then recurses
 * into every child; pawns that straddle children stay in the parent. Queries walk down from the
 * root and skip any subtree whose box misses the query shape. Pawns record their node in MyLeaf,
 * so they can be removed directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GardaVo
{
    public class BDEOctreeLeaf
    {
        #region Constant Fields

        /// <summary>
        /// A node splits only when it holds more than this many pawns, so 11 pawns trigger a split
        /// and 10 do not.
        /// </summary>
        private const int maxobj = 10; // max obj in leaf before split

        #endregion 

        #region Fields
        
        /// <summary>
        /// Pawns stored at this node itself, not in its children.
        /// </summary>
        private Dictionary<Guid, BDEPawn> containedObjects; // where all contained objects are stored        
        /// <summary>
        /// Empty until Split runs; then it holds 8 children, or 4 in quadtree mode.
        /// </summary>
        private List<BDEOctreeLeaf> childLeaves;// child leaves
        /// <summary>
        /// A protected field, so subclasses can change Min and Max in place; the property returns a
        /// copy of the struct.
        /// </summary>
        protected BoundingBox containerBox; // the bounding box for this object
        /// <summary>
        /// Scratch list of identifiers moved to children. They are removed after the loop because a
        /// dictionary cannot change while it is being enumerated.
        /// </summary>
        private List<Guid> toDelete; // a  list of object to delete
        #endregion
 
        #region Properties (not many)
        
        public Dictionary<Guid, BDEPawn> ContainedObjects
        {
            get { return containedObjects; }
            set { containedObjects = value; }
        }

        public List<BDEOctreeLeaf> ChildLeaves
        {
            get { return childLeaves; }
        }

        public BoundingBox ContainerBox
        {
            get { return containerBox; }
            set { containerBox = value; }
        }
        #endregion

        #region Constructors
        
        /// <summary>
        /// When true, Split makes four children that keep the full Y extent, and those children
        /// inherit the flag.
        /// </summary>
        public bool ForceQuadTree;

        public BDEOctreeLeaf(BoundingBox containerBox, bool ForceQuadTree)
            : this(containerBox)
        {
            this.ForceQuadTree = ForceQuadTree;
        }

        /// <summary>
        /// A node made with this constructor leaves ForceQuadTree false.
        /// </summary>
        public BDEOctreeLeaf(BoundingBox containerBox)
        {
            containedObjects = new Dictionary<Guid, BDEPawn>(300);
            childLeaves = new List<BDEOctreeLeaf>(8);
            this.containerBox = containerBox;
            toDelete = new List<Guid>(300);
        }


        #endregion

        #region Split
        /// <summary>
        /// Halves the box along each axis and adds one child per part; each offset keeps one
        /// component of the half size. For box (0,0,0)-(4,4,4) the half size is (2,2,2) and XOffset
        /// is (2,0,0). The first child is then (0,0,0)-(2,2,2), the second (0,0,2)-(2,2,4) and the
        /// last (2,2,2)-(4,4,4).
        /// </summary>
        protected void Split() // splits the area via an Octree, 
        {
            Vector3 ContainerSize = (ContainerBox.Max - ContainerBox.Min) * 0.5f;
            Vector3 XOffset = Vector3.UnitX * ContainerSize;
            Vector3 YOffset = Vector3.UnitY * ContainerSize;
            Vector3 ZOffset = Vector3.UnitZ * ContainerSize;
            Vector3 o = ContainerBox.Min;
            Vector3 e = ContainerBox.Max;

            if (!ForceQuadTree)
            {
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o, o + XOffset + YOffset +  ZOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + ZOffset , e - YOffset - XOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + XOffset , e - YOffset - ZOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + XOffset + ZOffset, e - YOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + YOffset , e - XOffset - ZOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + YOffset + ZOffset, e - XOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + XOffset + YOffset, e - ZOffset)));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + XOffset + YOffset + ZOffset, e)));
            }
            else // Quadtree
            {
                // Quadtree children split only X and Z, so for the same box the first child is
                // (0,0,0)-(2,4,2).
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o, e - XOffset - ZOffset), true));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + ZOffset, e - XOffset), true));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + XOffset, e - ZOffset), true));
                ChildLeaves.Add(new BDEOctreeLeaf(new BoundingBox(o + XOffset + ZOffset, e), true));
            }
        }
        #endregion

        #region Distribute
        /// <summary>
        /// Splits this node when it holds more than maxobj pawns, moves pawns down, then recurses
        /// into every child, which may split again.
        /// </summary>
        public void Distribute()
        {
            if (containedObjects.Count > maxobj)
            {
                Split();
                toDelete.Clear();
                foreach (BDEPawn pawn in containedObjects.Values)
                {
                        // Dead pawns are never moved down and stay at this node.
                        if (pawn.IsAlive) {
                                foreach (BDEOctreeLeaf leaf in childLeaves)
                                {
                                    // Only full containment moves a pawn, and the first matching
                                    // child wins; a pawn touching two children stays here.
                                    if (leaf.ContainerBox.Contains(pawn.AABoundingBox) == ContainmentType.Contains)
                                    {
                                        // Dictionary.Add throws on an identifier that is already
                                        // present; the children come fresh from Split and start
                                        // empty.
                                        leaf.containedObjects.Add(pawn.Identifier, pawn);
                                        pawn.MyLeaf = leaf;
                                        toDelete.Add(pawn.Identifier);
                                        break;
                                    }
                                }
                        }
                }
                foreach (Guid ident in toDelete)
                {
                    containedObjects.Remove(ident);
                }
                toDelete.Clear();
                foreach (BDEOctreeLeaf leaf in ChildLeaves)
                {
                    leaf.Distribute();
                }
            }
        }
        #endregion

        #region Add Pawn
        /// <summary>
        /// Descends to the first child that fully contains the pawn's box and stores the pawn
        /// there, or stores it here when no child does. Adding never splits a node, so a node can
        /// hold more than maxobj pawns.
        /// </summary>
        protected void AddPawnToLeaf(ref BDEPawn pawn) // recursive method for adding pawns
        {
            bool FoundLeaf = false;
            foreach (BDEOctreeLeaf leaf in ChildLeaves)
            {
                if (leaf.ContainerBox.Contains(pawn.AABoundingBox) == ContainmentType.Contains)
                {
                    leaf.AddPawnToLeaf(ref pawn);
                    FoundLeaf = true;
                    break;
                }
            }

            if (!FoundLeaf)
            {
                // Add throws if this identifier is already stored at this node, so a pawn that
                // moves must be removed first.
                containedObjects.Add(pawn.Identifier, pawn);
                pawn.MyLeaf = this;
            }
        }
        #endregion

        #region Get All Container Objects
        /// <summary>
        /// Appends this node's pawns, then each child's, depth first; the list is not cleared here.
        /// </summary>
        protected virtual void GetAllContainedObjects(ref List<BDEPawn> allObjects)
        {
            foreach (BDEPawn pawn in containedObjects.Values)
            {
                allObjects.Add(pawn);
            }
            foreach (BDEOctreeLeaf leaf in childLeaves)
            {
                leaf.GetAllContainedObjects(ref allObjects);
            }
        }
        #endregion

        #region Clean Leaf
        /// <summary>
        /// Drops the whole subtree and this node's pawns; pawns keep their old MyLeaf until
        /// Distribute places them again.
        /// </summary>
        protected void CleanLeaf()
        {
            childLeaves.Clear();
            ContainedObjects.Clear();
        }
        #endregion

        #region Remove Pawn (old)
        /// <summary>
        /// Removes the pawn here if it is stored here, otherwise searches every child subtree. The
        /// search does not use MyLeaf and does not clear it.
        /// </summary>
        public virtual void RemovePawnOld(ref BDEPawn pawn)
        {
            if (containedObjects.ContainsKey(pawn.Identifier))
            {
                containedObjects.Remove(pawn.Identifier);
            }
            else
            {
                foreach (BDEOctreeLeaf leaf in childLeaves)
                {
                    leaf.RemovePawnOld(ref pawn);
                }
            }
        }
        #endregion
        
        #region Draw
        /// <summary>
        /// Draws this node's box, then each child's box, so the nested boxes show the split depth.
        /// </summary>
        protected void Draw(ref DebugDraw debugDraw)
        {
            debugDraw.DrawWireBox(ContainerBox, Color.ForestGreen);
            foreach (BDEOctreeLeaf leaf in childLeaves)
            {
                leaf.Draw(ref debugDraw);
            }
        }
        #endregion
        
        #region Get Potential Collision Objects
        /// <summary>
        /// Appends to allObjects every live pawn, optionally only shadow casters, stored in nodes
        /// whose box the query shape intersects. A node that misses the shape is skipped along with
        /// its whole subtree, since children lie inside their parent's box.
        /// </summary>
        public void GetPotentialCollisionObjects(ref List<BDEPawn> allObjects,
            ref BDELevelObject.BoundingType type, object BoundingObject,
            ref BDECollisionHelper helper, bool FilterOutNonShadowCasters)
        {
            // An empty node with no children has nothing to offer, so the intersection test is
            // skipped.
            if (ContainedObjects.Count == 0 && ChildLeaves.Count == 0)
            {
                return;
            }
            if (CollidesWithLeaf(type, ref BoundingObject,ref helper))
            {

                foreach (BDEPawn pawn in containedObjects.Values)
                {
                    if (pawn.IsAlive) {
                        if (!FilterOutNonShadowCasters || 
                        pawn.CastsShadow)
                        {
                            allObjects.Add(pawn);
                        }
                    }
                }
                foreach (BDEOctreeLeaf leaf in childLeaves)
                {
                    leaf.GetPotentialCollisionObjects(ref allObjects, ref type, BoundingObject
                        , ref helper, FilterOutNonShadowCasters);
                }
            }
        }
        #endregion

        #region Leaf Collisions
        /// <summary>
        /// Tests the query shape against this node's box using the XNA Intersects overloads, or the
        /// helper for an oriented box. An unhandled type returns false, which prunes the node.
        /// </summary>
        protected bool CollidesWithLeaf(BDELevelObject.BoundingType type, 
            ref object BoundingObject, ref BDECollisionHelper helper)
        {
            bool Check = false;
            CollisionData colData;
            switch (type)
            {
                case BDELevelObject.BoundingType.Sphere:
                    ((BoundingSphere)BoundingObject).Intersects(ref containerBox, out Check);
                    break;
                case BDELevelObject.BoundingType.AxisAlignedBox:
                    ((BoundingBox)BoundingObject).Intersects(ref containerBox, out Check);
                    break;
                case BDELevelObject.BoundingType.ObjectAlignedBox:
                    BDEObjectOrientedBoundingBox oobb =
                        (BDEObjectOrientedBoundingBox)BoundingObject;
                    BoundingBox cb = ContainerBox;
                    Check = helper.GetIntersection(ref cb, ref oobb, false, out colData);
                    break;
                case BDELevelObject.BoundingType.Ray:
                    Ray ray = (Ray)BoundingObject;
                    float? f = new float?();
                    ((Ray)BoundingObject).Intersects(ref containerBox, out f);
                    // A ray's nullable distance is null on a miss, so any value means the box is
                    // hit.
                    Check = f != null;
                    break;
                case BDELevelObject.BoundingType.Frustum:
                    ((BoundingFrustum)BoundingObject).Intersects(ref containerBox, out Check);
                    break;
            }
            return Check;
        }
        
        #endregion
    }
}
