/*
 * Defines the three ability values Stank, Gas and Breath.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AngryHoboPC.CommonClasses
{
    public enum Abilities
    {
       Stank,
       Gas,
       Breath
    }

}
