/*
 * Immutable snapshot of one position's valuation as PositionResults computes it: last price,
 * unrealized, gross and net day PnL, per-unit price move and drawdown from the best PnL.
 */
namespace Jalvivex.Risks
{
    public class PositionUnrealizedValues
    {
        public PositionUnrealizedValues(double lastPrice, double unrealized, double grossDayPnL, double totalNetDayPnL, double unrealizedPnLinTicks, double lossFromTop)
        {
            LastPrice = lastPrice;
            Unrealized = unrealized;
            GrossDayPnL = grossDayPnL;
            TotalNetDayPnL = totalNetDayPnL;
            UnrealizedPnLinTicks = unrealizedPnLinTicks;
            LossFromTop = lossFromTop;
        }

        public double LastPrice { get; }

        public double Unrealized { get; }

        public double GrossDayPnL { get; }

        public double TotalNetDayPnL { get; }

        /// <summary>
        /// Holds the signed price difference from the average price, as computed in
        /// PositionResults.
        /// </summary>
        public double UnrealizedPnLinTicks { get; }

        public double LossFromTop { get; }
    }
}
