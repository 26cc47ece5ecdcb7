/*
 * Creates a T from a segment-market-login key and trading parameters; out T allows use as a
 * factory of a base type.
 */
namespace Jalvivex.Risks.TraderState
{
    using Jalvivex.Common.Domain;
    using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

    public interface IGenericTraderStateFactory<out T> where T : IReadonlyTraderState
    {
        T CreateInstance(SegmentMarketAndLogin segmentMarketAndLogin, ITradingParameters tradingParameters);
    }
}
