/*
 * A level vertex tagged with its owning tile and the side it enters from; the two-argument
 * constructor leaves entry at its default, EntryPoint.None.
 */
using GardaVo;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.Levels
{
    public class HoboNode : BDELevelVertex
    {
        public EntryPoint entry;
        public LevelTile tile;

        public HoboNode(Vector3 Location, LevelTile tile, EntryPoint entryPoint)
            : base(Location) 
        {
            this.tile = tile;
            this.entry = entryPoint;
        }

        public HoboNode(Vector3 Location, LevelTile tile)
            : base(Location) 
        {
            this.tile = tile;
        }
        
    }

}
