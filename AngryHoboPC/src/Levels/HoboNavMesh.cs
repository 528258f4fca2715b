/*
 * A navigation mesh that accepts only HoboNode vertices, and only edges whose ends are both
 * HoboNodes. Vertices and edges are treated as duplicates by location, and duplicates are dropped.
 * An edge's weight is the distance between its ends, truncated to an int.
 */
using Microsoft.Xna.Framework;
using GardaVo;

namespace AngryHoboPC.Levels
{
    public class HoboNavMesh : BDENavigationMesh
    {
        public HoboNavMesh(HoboLevel level)
            : base(level)
        {
        }

        public override void AddEdge(BDELevelVertex vertexA, BDELevelVertex vertexB)
        {
            // If either end is not a HoboNode, the edge is dropped without any signal.
            if ((vertexA is HoboNode) == false || (vertexB is HoboNode) == false)
            {
                return;
            }

            foreach (BDELevelEdge e in Edges)
            {
                if (e is HoboEdge)
                {
                    // Both directions are tested, so A-B and B-A count as one edge. The match is
                    // by location, and only existing HoboEdges are checked.
                    if ((vertexA.Location == e.nodeA.Location && vertexB.Location == e.nodeB.Location) ||
                        (vertexB.Location == e.nodeA.Location && vertexA.Location == e.nodeB.Location))
                    {
                        return;
                    }
                }
            }

            // The cast truncates, so a distance of 14.9 gives a weight of 14.
            Edges.Add(new HoboEdge(vertexA as HoboNode, vertexB as HoboNode,
                (int)Vector3.Distance(vertexA.Location, vertexB.Location)));
        }

        public override void AddVertex(BDELevelVertex vertex)
        {
            if ((vertex is HoboNode) == false)
            {
                return;
            }

            // Two vertices count as the same when their Location vectors are exactly equal. Nearby
            // but unequal points are both kept.
            foreach (BDELevelVertex v in Vertices)
            {
                if (v is HoboNode && v.Location == vertex.Location)
                {
                    return;
                }
            }
            Vertices.Add(vertex);
        }
    }
}
