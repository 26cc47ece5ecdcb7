/*
 * Side of a level 2 price level; None is member 0 and so is the default.
 */
namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public enum Level2LevelType
    {
        None,
        Bid,
        Ask,
        Spread
    }
}
