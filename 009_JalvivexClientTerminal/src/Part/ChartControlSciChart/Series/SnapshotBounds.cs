/*
 * Holds a fixed From and To pair of a comparable X type for a range; the constructor stores both
 * as given, without checking their order.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    /// <summary>
    /// Boundaries of the range
    /// </summary>
    public class SnapshotBounds<TX> where TX : System.IComparable
    {
        private readonly TX from;
        private readonly TX to;

        public SnapshotBounds(TX from, TX to)
        {
            this.from = from;
            this.to = to;
        }

        public TX From
        {
            get { return @from; }
        }

        public TX To
        {
            get { return to; }
        }
    }
}
