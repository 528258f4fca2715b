using Microsoft.Xna.Framework;

namespace GardaVo
{
    /// <summary>
    /// Handlers receive the level object whose position changed.
    /// </summary>
    public delegate void PositionChangedEventHandler(BDELevelObject levelObject);
}
