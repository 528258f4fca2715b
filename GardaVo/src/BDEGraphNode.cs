/*
 * A search node for one level vertex, holding its cost so far (G), its estimate to the target (H)
 * and a parent link for rebuilding the path; F is their sum.
 */
using System;
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDEGraphNode : IEquatable<BDEGraphNode>
    {
        public int Fvalue
        {
            get { return Gvalue + Hvalue; }
        }

        public int Gvalue;
        public int Hvalue;
        public BDEGraphNode ParentNode;
        public BDELevelVertex levelNode;

        public BDEGraphNode(BDELevelVertex levelNode, BDEGraphNode parentNode, int g)
        {
            this.levelNode = levelNode;
            this.ParentNode = parentNode;
            this.Gvalue = g;
        }

        public void CalculateHeuristicValue(BDELevelVertex targetNode)
        {
            // Straight-line distance truncated to int, so 7.9 becomes 7.
            Hvalue = (int)Math.Abs(Vector3.Distance(levelNode.Location, targetNode.Location));
        }

        /// <summary>
        /// Equality by vertex location, which List.Contains picks up through IEquatable; a node
        /// with no vertex equals nothing.
        /// </summary>
        public bool Equals(BDEGraphNode other)
        {
            if (levelNode == null || other.levelNode == null)
                return false;

            return this.levelNode.Location == other.levelNode.Location;
        }
    }
}
