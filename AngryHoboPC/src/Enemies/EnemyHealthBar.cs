/*
 * Billboard built from the "LifeBar100" asset at 6 by 1 units, which AIPlayer places above each
 * enemy and narrows as its life drops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;

namespace AngryHoboPC.Enemies
{
    public class EnemyHealthBar : BDEBillboard
    {
        public EnemyHealthBar()
            : base("LifeBar100")
        {
            Width = 6;
            Height = 1;
        }
    }
}
