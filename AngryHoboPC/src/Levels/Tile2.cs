/*
 * Describes a tile that is open only at its top and bottom and is marked as a valid edge, and
 * fills its Items list with placements by name. Houses stand at the six corner and side-centre
 * positions: those on the left face right and those on the right face left. A bench sits at (30,
 * 10, 30) and a street light at (-37, 16, 0).
 */
using GardaVo;
using Microsoft.Xna.Framework;
using AngryHoboPC.GameObjects;
using AngryHoboPC.CommonClasses;

namespace AngryHoboPC.Levels
{
    public class Tile2 : LevelTile
    {
        public Tile2()
        {
            OpenLeft = false;
            OpenRight = false;
            OpenTop = true;
            OpenBottom = true;
            ValidEdge = true;

            Items.Add(new TileItem("House", LevelTile.BottomLeft, FaceRight));
            Items.Add(new TileItem("House", LevelTile.BottomRight, FaceLeft));
            Items.Add(new TileItem("House", LevelTile.TopLeft, FaceRight));
            Items.Add(new TileItem("House", LevelTile.TopRight, FaceLeft));
            Items.Add(new TileItem("House", LevelTile.CenterLeft, FaceRight));
            Items.Add(new TileItem("House", LevelTile.CenterRight, FaceLeft));

            Items.Add(new TileItem("Bench", new Vector3(30, 10, 30), 0.0f));
            // Enemy1 placements form a 3 by 3 grid at y 10, with x of -30, 0 and 30 on each of the
            // rows z = 0, 100 and -100.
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
