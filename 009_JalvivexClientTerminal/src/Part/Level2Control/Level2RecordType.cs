/*
 * Record kinds of level 2 rows, with explicit values from 0 to 3.
 */
namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public enum Level2RecordType
    {
        BasicOrder = 0,
        StopOrder = 1, 
        BidLevel = 2,
        AskLevel = 3
    }
}
