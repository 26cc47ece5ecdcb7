/*
 * Lookup of trader states by login and market or by segment-market-login key, plus enumeration of
 * all states and their user names; out T allows covariant use.
 */
namespace Jalvivex.Risks.TraderState
{
    using System.Collections.Generic;
    using Jalvivex.Common.Domain;
    using Jalvivex.Common.Transport.Tcp.Messages;

    public interface IGenericTraderStateProvider<out T> where T : IReadonlyTraderState
    {
        T Find(string login, TradingMarkets market);

        T Find(SegmentMarketAndLogin segmentMarketAndLogin);

        IEnumerable<T> GetAll();

        IEnumerable<string> ContainedUsers { get; }
    }
}
