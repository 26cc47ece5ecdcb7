/*
 * Each value except Month is the frame's length in seconds, for example Hour = 3600 = 60 × 60 and
 * Day = 86400 = 24 × 3600. Month is set to -1 instead.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    public enum TimeFrame
    {
        Minute = 60,
        FiveMinutes = 300,
        FifteenMinutes = 900,
        ThirtyMinutes = 1800,
        Hour = 3600,
        Day = 86400,
        Week = 604800,
        Month = -1,
    }
}
