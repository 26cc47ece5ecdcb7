/*
 * Data of one price level: price, size as a long, level type, a best-level flag, feed id and time.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface IPriceLevelInfo
    {
        double Price { get; set; }
        long Size { get; set; }
        Level2LevelType Type { get; set; }
        bool IsBestLevel { get; set; }
        string FeedId { get; set; }
        DateTime Time { get; set; }
    }
}
