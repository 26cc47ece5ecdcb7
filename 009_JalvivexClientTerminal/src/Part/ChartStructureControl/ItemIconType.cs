/*
 * Lists the icon kinds for chart items; Unknown is 0 and the series styles run from 1 to 10.
 */
namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    public enum ItemIconType
    {
        Unknown,

        Bars,
        Candles,
        Dots,
        Hist,
        Line,
        Mountain,
        Scatter,
        DigitalLine,
        DigitalMountain,
        Impulse,

        /// <summary>
        /// The annotation kinds start at 100, so they take 100 to 103 and never collide with the
        /// series values.
        /// </summary>
        LineAnnotation = 100,
        LineArrowAnnotation,
        BoxAnnotation,
        HorizontalLineAnnotation
    }
}
