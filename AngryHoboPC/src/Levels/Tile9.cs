/*
 * Level tile open on its left and bottom sides and closed on the top and right. It is flagged as
 * usable as a corner or edge piece. It holds one industrial building, five houses and six Enemy1
 * spawns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AngryHoboPC.Levels
{
    public class Tile9 : LevelTile
    {
        public Tile9()
            : base()
        {
            OpenLeft = true;
            OpenTop = false;
            OpenBottom = true;
            OpenRight = false;

            ValidCorner = true;
            ValidEdge = true;

            Items.Add(new TileItem("industrialbuilding", BottomLeft, FaceUp));
            Items.Add(new TileItem("House", BottomRight, FaceLeft));
            Items.Add(new TileItem("House", TopLeft, FaceDown));
            Items.Add(new TileItem("House", TopRight, FaceDown));

            // Two rows of three enemies at x = -30, 0 and 30 and height 10, one row at z = 100 and
            // one at z = 0.
            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10f, 100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10f, 100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10f, 100), 0));

            Items.Add(new TileItem("House", TopCenter, FaceDown));
            Items.Add(new TileItem("House", CenterRight, FaceLeft));

            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10f, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10f, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10f, 0), 0));
        }
    }
}
