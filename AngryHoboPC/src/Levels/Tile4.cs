/*
 * A tile open on every side except the bottom and flagged as a valid edge. It has industrial
 * buildings at the two top corners and houses at the bottom corners and bottom center. It also has
 * six Enemy1 spawns in rows at z = 0 and z = -100, and one StreetLight1 at x = -37.
 */
namespace AngryHoboPC.Levels
{
    public class Tile4 : LevelTile
    {
        public Tile4()
            : base ()
        {
            OpenLeft = true;
            OpenTop = true;
            // The bottom is the only closed side, and it is also the side that gets the extra
            // center house.
            OpenBottom = false;
            OpenRight = true;
            ValidEdge = true;
            

            // Industrial Branch
            Items.Add(new TileItem("House", BottomLeft, FaceUp));
            Items.Add(new TileItem("House", BottomRight, FaceUp));
            Items.Add(new TileItem("industrialbuilding", TopLeft, FaceDown));
            Items.Add(new TileItem("industrialbuilding", TopRight, FaceDown));
            // BottomCenter fills the middle of the closed side, so this tile has five buildings
            // where Tile10 has four.
            Items.Add(new TileItem("House", BottomCenter, FaceUp));

            // Enemy Branch
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, 0f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, 0f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, 0f), 0));

            // There is no enemy row at z = 100, so enemies sit only in the center row and on the
            // top side.
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, -100f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, -100f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, -100f), 0));

           // Streetlight

            Items.Add(new TileItem("StreetLight1", new Microsoft.Xna.Framework.Vector3(-37.0f, 16f, 0f), 0));

           
        }
    }
}
