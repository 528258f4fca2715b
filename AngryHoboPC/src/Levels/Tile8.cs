/*
 * Defines one level tile that is open on its left and top sides and marked valid for corners and
 * edges. It fills its item list with houses, an industrial building and three enemies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GardaVo;

namespace AngryHoboPC.Levels
{
    public class Tile8 : LevelTile
    {
        public Tile8() : base()
        {

            this.OpenLeft = true;
            this.OpenTop = true;
            this.OpenBottom = false;
            this.OpenRight = false;
            this.ValidCorner = true;
            this.ValidEdge = true;

            Items.Add(new TileItem("House", BottomLeft, FaceUp));
            Items.Add(new TileItem("House", BottomRight, FaceUp));
            Items.Add(new TileItem("industrialbuilding", TopLeft, FaceDown));
            Items.Add(new TileItem("House", TopRight, FaceLeft));
            // Three Enemy1 entries sit in a row 30 units apart on x, all at y 10 and z -100 with
            // rotation 0.
            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, -100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, -100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, -100), 0));
            Items.Add(new TileItem("House", BottomCenter, FaceUp));
            Items.Add(new TileItem("House", CenterRight, FaceLeft));

        }

    }
}
