using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GardaVo
{
    /// <summary>
    /// Vertices and edges for pathing, plus a debug view of the edges.
    /// </summary>
    public class BDENavigationMesh
    {
        /// <summary>
        /// A list of vertices associated with this navigation mesh
        /// </summary>
        public List<BDELevelVertex> Vertices;

        /// <summary>
        /// A list of edges associated with this navigation mesh
        /// </summary>
        public List<BDELevelEdge> Edges;

        /// <summary>
        /// The BDELevel associated with this navigation mesh
        /// </summary>
        public BDELevel level;

        private DebugDraw debugDraw;

        public bool DrawMesh = true;

        /// <summary>
        /// Initializes a new instance of BDENavigationMesh
        /// </summary>
        /// <param name="level"></param>
        public BDENavigationMesh(BDELevel level)
        {
            Vertices = new List<BDELevelVertex>();
            Edges = new List<BDELevelEdge>();

            this.level = level;
            // The graphics device must already exist when the mesh is built.
            debugDraw = new DebugDraw(GalnoTroGame.GraphicsDeviceService.GraphicsDevice);
        }

        /// <summary>
        /// Adds a vertex to the current mesh.
        /// </summary>
        /// <param name="vertex">The vertex to add</param>
        public virtual void AddVertex(BDELevelVertex vertex) { }            

        /// <summary>
        /// Both add methods do nothing in this class; a subclass or direct list access must fill
        /// Vertices and Edges.
        /// </summary>
        public virtual void AddEdge(BDELevelVertex vertexA, BDELevelVertex vertexB) { }

        /// <summary>
        /// Finds the vertex in the mesh for a given Vector3
        /// </summary>
        /// <param name="vector">The vector representing the location of the node</param>
        /// <returns>A single node in which the location match the vector specified</returns>
        public virtual BDELevelVertex FindVertex(Vector3 vector)
        {
            // Exact Vector3 equality: the first vertex at precisely that location, or null.
            foreach (BDELevelVertex vertex in Vertices)
            {
                if (vertex.Location == vector)
                    return vertex;
            }

            return null;
        }

        /// <summary>
        /// Linear scan over all vertices; ties keep the earlier one, and an empty mesh returns
        /// null.
        /// </summary>
        public BDELevelVertex FindClosestVertex(Vector3 vector)
        {
            BDELevelVertex closest = null;

            foreach (BDELevelVertex vertex in Vertices)
            {
                if (closest == null)
                    closest = vertex;
                else if (Math.Abs(Vector3.Distance(vector, vertex.Location)) < Math.Abs(Vector3.Distance(vector, closest.Location)))
                {
                    closest = vertex;
                }
            }

            return closest;
        }

        /// <summary>
        /// Needs ActiveCamera set; each edge is drawn as a red line.
        /// </summary>
        public void Draw()
        {
            if (!DrawMesh)
                return;

            debugDraw.Begin(GalnoTroGame.ActiveCamera.View, GalnoTroGame.ActiveCamera.Projection);

            foreach (BDELevelEdge edge in Edges)
            {
                debugDraw.DrawLine(edge.nodeA.Location, edge.nodeB.Location, Color.Red);
            }

            debugDraw.End();
        }
    };
}
