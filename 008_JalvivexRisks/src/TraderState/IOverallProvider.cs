/*
 * Read-only aggregates: day profit and loss in gross, net and realized-net forms, fees, realized,
 * unrealized, and two quantity totals.
 */
namespace Jalvivex.Risks.TraderState
{
    public interface IOverallProvider
    {
        double GrossDayPnL { get; }
        double NetDayPnL { get; }
        double RealizedNetDayPnL { get; }
        double Fees { get; }
        double Realized { get; }
        double Unrealized { get; }
        long PositionsQty { get; }
        long TotalQty { get; }
    }
}
