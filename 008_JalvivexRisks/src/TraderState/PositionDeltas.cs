/*
 * Immutable change set for one position update: unrealized, realized and fee amounts plus open and
 * day-total quantity. Consumers such as OverallCalculator.Handle add it field by field into
 * running totals.
 */
namespace Jalvivex.Risks.TraderState
{
    public class PositionDeltas
    {
        public PositionDeltas(double unrealized, double realized, double fees, long positionQty, long totalPositionsQty)
        {
            Unrealized = unrealized;
            Realized = realized;
            Fees = fees;
            PositionQty = positionQty;
            TotalPositionsQty = totalPositionsQty;
        }

        public double Unrealized { get; }
        public double Realized { get; }
        public double Fees { get; }
        /// <summary>
        /// Change in open quantity; CommonPosition skips its quote subscription checks when this is
        /// zero.
        /// </summary>
        public long PositionQty { get; }

        /// <summary>
        /// Position qty for day, including position opened and closed during day
        /// </summary>
        public long TotalPositionsQty { get; }

        public override string ToString()
        {
            return nameof(Unrealized) + ": " + Unrealized + ", "
                   + nameof(Realized) + ": " + Realized + ", "
                   + nameof(Fees) + ": " + Fees + ", "
                   + nameof(PositionQty) + ": " + PositionQty + ", "
                   + nameof(TotalPositionsQty) + ": " + TotalPositionsQty;
        }
    }
}
