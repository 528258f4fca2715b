/*
 * Defines a tile closed at top and left and open at bottom and right, allowed on edges and
 * corners, which in CreateLevel fits only the top-left corner of the four; it places six buildings
 * at LevelTile anchors and one bench at a fixed offset.
 */
using GardaVo;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.Levels
{
    /// <summary>
    /// Open bottom, Right
    /// </summary>
    public class Tile6 : LevelTile
    {
        public Tile6()
        {
            OpenLeft = false;
            OpenTop = false;
            OpenBottom = true;
            OpenRight = true;
            ValidCorner = true;
            ValidEdge = true;

            Items.Add(new LevelTile.TileItem("House", LevelTile.BottomLeft, LevelTile.FaceRight));
            Items.Add(new LevelTile.TileItem("industrialbuilding", LevelTile.BottomRight, LevelTile.FaceDown));
            Items.Add(new LevelTile.TileItem("House", LevelTile.TopLeft, LevelTile.FaceDown));
            Items.Add(new LevelTile.TileItem("House", LevelTile.TopRight, LevelTile.FaceDown));
            Items.Add(new LevelTile.TileItem("House", LevelTile.CenterLeft, LevelTile.FaceRight));
            Items.Add(new LevelTile.TileItem("House", LevelTile.TopCenter, LevelTile.FaceDown));
            Items.Add(new LevelTile.TileItem("Bench", new Vector3(50, 10, 50), 0f));
        }


    }
}
