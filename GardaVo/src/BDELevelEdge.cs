/*
 * A weighted link between two level vertices; BDEPath walks it from either end and adds Cost to
 * the running G value.
 */
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDELevelEdge
    {
        public int Cost
        {
            get { return travelCost;}
        }

        public BDELevelVertex nodeA;
        public BDELevelVertex nodeB;
        private int travelCost;

        public BDELevelEdge(BDELevelVertex NodeA, BDELevelVertex NodeB, int Cost)
        {
            this.nodeA = NodeA;
            this.nodeB = NodeB;
            this.travelCost = Cost;
        }
    }
}
