/*
 * Defines a tile open at the top and right, marked valid as a corner or an edge. Houses and one
 * industrial building face inward. Six enemies stand in two rows of three, at z 0 and z -100, with
 * x values of -30, 0 and 30.
 */
using Microsoft.Xna.Framework;

namespace AngryHoboPC.Levels
{
    public class Tile7 : LevelTile
    {
        public Tile7()
        {
            OpenLeft = false;
            OpenTop = true;
            OpenBottom = false;
            OpenRight = true;
            ValidCorner = true;
            ValidEdge = true;
            Items.Add(new TileItem("House", BottomLeft, FaceUp));
            Items.Add(new TileItem("House", BottomRight, FaceUp));
            Items.Add(new TileItem("House", TopLeft, FaceRight));
            // The top-right slot holds the industrial building, not a house.
            Items.Add(new TileItem("industrialbuilding", TopRight, FaceDown));
            Items.Add(new TileItem("House", CenterLeft, FaceRight));
            Items.Add(new TileItem("House", BottomCenter, FaceUp));

            Items.Add(new TileItem("Enemy1", new Vector3(-30,10,0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, -100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, -100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, -100), 0));
        }
    }
}
