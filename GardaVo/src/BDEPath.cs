/*
 * Finds a route between two level vertices with an A*-style search over the navigation mesh's edge
 * list, run entirely in the constructor. Nodes move from an open list to a closed list, and each
 * step expands the open node with the lowest F. Vertices are matched by Location rather than by
 * reference. The search stops at the goal, on an empty open list or after 100 expansions, and only
 * reaching the goal counts as a path. PathToTravel then walks the parent links back into a stack
 * with the start on top.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
	public class BDEPath
	{
        /// <summary>
        /// A goal more than 100 expansions away yields no path even if one exists.
        /// </summary>
        private const int maxIterations = 100;
        private List<BDEGraphNode> openList;
        private List<BDEGraphNode> closedList;
        private BDEGraphNode currentGraphNode;
        private BDELevelVertex currentLevelVertex;
        private BDELevelVertex goalLevelVertex;

        private BDENavigationMesh navMesh;

        private bool pathFound;

        public BDEPath(BDELevelVertex startVertex, BDELevelVertex goalVertex, BDENavigationMesh navigationMesh)
        {
            currentLevelVertex = startVertex;
            goalLevelVertex = goalVertex;
            navMesh = navigationMesh;

            currentGraphNode = new BDEGraphNode(startVertex, null, 0);

            openList = new List<BDEGraphNode>();
            closedList = new List<BDEGraphNode>();

            // Closing the start before expanding it keeps its neighbours' edges from adding it
            // back to the open list.
            closedList.Add(currentGraphNode);
            CreateAdjacentGraphNodes(currentGraphNode);
            // A start already at the goal is the whole path.
            pathFound = startVertex.Location == goalVertex.Location;

            for (int i = 0; i < maxIterations && !pathFound; i++)
            {
                if (openList.Count == 0)
                {
                    break;
                }

                // The goal is detected when it is expanded, not when it is first reached as a
                // neighbour.
                currentGraphNode = FindLowestFValue();
                AddToClosedList(currentGraphNode);

                if (currentGraphNode.levelNode.Location == goalLevelVertex.Location)
                {
                    pathFound = true;
                    break;
                }

                CreateAdjacentGraphNodes(currentGraphNode);
            }
        }

        public Stack<BDELevelVertex> PathToTravel()
        {
            if (closedList.Count == 0 || !pathFound)
            {
                return null;
            }

            if (currentGraphNode == null)
            {
                return null;
            }


            // The goal is pushed first and each parent after it, so for start A, then B, then goal
            // C the pushes go C, B, A and the pops return A, B, C. When the start is the goal, the
            // stack holds only the start.
            Stack<BDELevelVertex> toTravel = new Stack<BDELevelVertex>();

            BDEGraphNode parentNode;
            BDEGraphNode travelNode = currentGraphNode;
            toTravel.Push(travelNode.levelNode);

            while (true)
            {
                if (travelNode.ParentNode == null)
                {
                    break;
                }
                
                parentNode = travelNode.ParentNode;
                toTravel.Push(parentNode.levelNode);
                travelNode = parentNode;
            }

            return toTravel;
        }

        /// <summary>
        /// Linear scan; the strict less-than keeps the earliest node on ties. An empty list gives
        /// null, which the constructor avoids by checking Count first.
        /// </summary>
        public BDEGraphNode FindLowestFValue()
        {
            if (openList == null)
                return null;

            BDEGraphNode node = null;

            foreach (BDEGraphNode openNode in openList)
            {
                if (node == null)
                {
                    node = openNode;
                    continue;
                }

                if (openNode.Fvalue < node.Fvalue)
                {
                    node = openNode;
                }
            }

            return node;
        }

        /// <summary>
        /// Scans every edge and takes whichever end does not match the parent. Each child's G is
        /// the parent's G plus the edge cost. Closed vertices are skipped and new ones appended,
        /// and an open vertex reached more cheaply takes the lower G and this parent: parent G 5
        /// with cost 3 gives 8, which replaces an open entry holding 10.
        /// </summary>
        public void CreateAdjacentGraphNodes(BDEGraphNode parentNode)
        {
            BDEGraphNode childNode;
            int gValue;
            foreach (BDELevelEdge edge in navMesh.Edges)
            {
                childNode = null;
                if (edge.nodeA.Location == parentNode.levelNode.Location)
                {
                    gValue = edge.Cost + parentNode.Gvalue;
                    childNode = new BDEGraphNode(edge.nodeB, parentNode, gValue);
                }
                else if (edge.nodeB.Location == parentNode.levelNode.Location)
                {
                    gValue = edge.Cost + parentNode.Gvalue;
                    childNode = new BDEGraphNode(edge.nodeA, parentNode, gValue);
                }

                if (childNode != null)
                {
                    if (closedList.Contains(childNode) == false)
                    {
                        if (openList.Contains(childNode))
                        {
                            for (int j = 0; j < openList.Count; j++)
                            {
                                if (openList[j].levelNode.Location == childNode.levelNode.Location)
                                {
                                    if (openList[j].Gvalue > childNode.Gvalue)
                                    {
                                        openList[j].Gvalue = childNode.Gvalue;
                                        openList[j].ParentNode = parentNode;
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            openList.Add(childNode);
                        }
                    }
                }
            }
        }

        public bool LegalNode(BDELevelVertex node)
        {
            return true;
        }

        /// <summary>
        /// The open list holds at most one node per location, because children are added only when
        /// Contains fails, so removing the first match removes the only one.
        /// </summary>
        public void AddToClosedList(BDEGraphNode node)
        {
            closedList.Add(node);
            int indexToRemove = -1;
            for (int i = 0; i < openList.Count; i++)
            {
                if (openList[i].levelNode.Location == node.levelNode.Location)
                {
                    indexToRemove = i;
                    break;
                }
            }
            if (indexToRemove > -1)
            {
                openList.RemoveAt(indexToRemove);
            }
        }
    }
}
