/*
 * Defines a tile that is open on its left and right sides and closed at top and bottom. It places
 * houses along the top and bottom rows facing inward, three enemies in a row 30 units apart, and
 * one street light.
 */
using Microsoft.Xna.Framework;

namespace AngryHoboPC.Levels
{
    class Tile11 : LevelTile
    {
        public Tile11()
        {
            OpenLeft = true;
            OpenTop = false;
            OpenBottom = false;
            OpenRight = true;
            ValidEdge = true;
            Items.Add(new TileItem("House", BottomLeft, FaceUp));
            Items.Add(new TileItem("House", BottomRight, FaceUp));
            Items.Add(new TileItem("House", TopLeft, FaceDown));
            Items.Add(new TileItem("House", TopRight, FaceDown));
            Items.Add(new TileItem("House", TopCenter, FaceDown));
            Items.Add(new TileItem("House", BottomCenter, FaceUp));

            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, 0), 0));

            // The street light sits at x -37, just beyond the left enemy at x -30.
            Items.Add(new TileItem("StreetLight1", new Vector3(-37, 16, 0), 0));

        }
    }
}
