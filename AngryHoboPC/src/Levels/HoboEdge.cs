/*
 * Level graph edge joining two HoboNodes with a cost, plus a flag that stays false unless set
 * through the four-argument constructor.
 */
using Microsoft.Xna.Framework;
using GardaVo;

namespace AngryHoboPC.Levels
{
    public class HoboEdge : BDELevelEdge
    {
        public bool ConnectingEdge;

        public HoboEdge(HoboNode nodeA, HoboNode nodeB, int cost) : base(nodeA, nodeB, cost)
        {
        }

        public HoboEdge(HoboNode nodeA, HoboNode nodeB, int cost, bool connects) : base(nodeA, nodeB, cost)
        {
            ConnectingEdge = connects;
        }
    }
}
