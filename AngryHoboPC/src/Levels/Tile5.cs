/*
 * The mirror of Tile4. It is closed only at the top and flagged as a valid edge. It has industrial
 * buildings at the bottom corners and houses at the top corners and top center. Its Enemy1 rows
 * are at z = 0 and z = 100, and it has the same StreetLight1.
 */
namespace AngryHoboPC.Levels
{
    public class Tile5 : LevelTile
    {
        public Tile5()
            : base ()
        {
           
             OpenLeft = true;
             // The top is the only closed side, and it is also the side that gets the extra center
             // house.
             OpenTop = false;
            OpenBottom = true;
            OpenRight = true;
            ValidEdge = true;

            // industrial Branch
             Items.Add(new TileItem("industrialbuilding", BottomLeft, FaceUp));
             Items.Add(new TileItem("industrialbuilding", BottomRight, FaceUp));
             Items.Add(new TileItem("House", TopLeft, FaceDown));
             Items.Add(new TileItem("House", TopRight, FaceDown));
             // TopCenter fills the middle of the closed side, which matches BottomCenter in Tile4.
             Items.Add(new TileItem("House", TopCenter, FaceDown));

            // Enemy Branch
             Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, 0f), 0));
             Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, 0f), 0));
             Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, 0f), 0));

             // There is no row at z = -100, so enemies sit only in the center row and on the
             // bottom side.
             Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, 100f), 0));
             Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, 100f), 0));
             Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, 100f), 0));

            // Streetlight Branch
             Items.Add(new TileItem("StreetLight1", new Microsoft.Xna.Framework.Vector3(-37.0f, 16f, 0f), 0));
        }
    }
}
