/*
 * Describes a tile that is open on its left, top and bottom but closed on the right, and is marked
 * as a valid edge. The left side holds industrial buildings at the bottom and top corners, facing
 * up and down, and leaves CenterLeft empty. Houses at the three right positions face left. The
 * bench, the nine Enemy1 placements and the street light use the same coordinates as in Tile2.
 */
using GardaVo;
using Microsoft.Xna.Framework;
using AngryHoboPC.GameObjects;
using AngryHoboPC.CommonClasses;

namespace AngryHoboPC.Levels
{
    public class Tile3 : LevelTile
    {
        public Tile3()
        {
            OpenLeft = true;
            OpenTop = true;
            OpenBottom = true;
            OpenRight = false;
            ValidEdge = true;


            // The lowercase name matches the string IndustrialBuilding passes to its base
            // constructor.
            Items.Add(new TileItem("industrialbuilding", LevelTile.BottomLeft, FaceUp));
            Items.Add(new TileItem("House", LevelTile.BottomRight, FaceLeft));

            Items.Add(new TileItem("industrialbuilding", LevelTile.TopLeft, FaceDown));
            Items.Add(new TileItem("House", LevelTile.TopRight, FaceLeft));


            Items.Add(new TileItem("House", LevelTile.CenterRight, FaceLeft));

            Items.Add(new TileItem("Bench", new Vector3(30, 10, 30), 0.0f));
            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, 0), 0f));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, 0), 0f));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, 0), 0f));

            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, 100), 0f));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, 100), 0f));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, 100), 0f));

            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, -100), 0f));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, -100), 0f));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, -100), 0f));



            Items.Add(new TileItem("StreetLight1", new Vector3(-37, 16, 0), 0f));



        }
    }
}
