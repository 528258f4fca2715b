/*
 * Which side of a tile a node enters by, or None.
 */
namespace AngryHoboPC.Levels
{
    public enum EntryPoint { None, Top, Left, Right, Bottom };
}
