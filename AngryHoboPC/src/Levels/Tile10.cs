/*
 * A crossroads tile, open on all four sides, with a house at each corner and nine Enemy1 spawns in
 * a three-by-three grid. ValidEdge is not set here, unlike Tile4 and Tile5, so it keeps whatever
 * value the base constructor gives it.
 */
namespace AngryHoboPC.Levels
{
    class Tile10 : LevelTile
    {
        public Tile10()
            : base()
        {
            OpenLeft = true;
            OpenTop = true;
            OpenBottom = true;
            OpenRight = true;

            // House Branch
            Items.Add(new TileItem("House", BottomLeft, FaceUp));
            // The two bottom houses use FaceUp and the two top houses use FaceDown.
            Items.Add(new TileItem("House", BottomRight, FaceUp));
            Items.Add(new TileItem("House", TopLeft, FaceDown));
            Items.Add(new TileItem("House", TopRight, FaceDown));

            // Enemy Branch
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, 0f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, 0f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, 0f), 0));

            // This row at z = 100 is the one Tile4 leaves out.
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, 100f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, 100f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, 100f), 0));

            // This row at z = -100 is the one Tile5 leaves out.
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(-30f, 10f, -100f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(0f, 10f, -100f), 0));
            Items.Add(new TileItem("Enemy1", new Microsoft.Xna.Framework.Vector3(30f, 10f, -100f), 0));
            
        }
    }
}
