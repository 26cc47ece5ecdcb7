/*
 * Extends the lookup with find-or-create by key, events around creation and removal, and a
 * per-market reset that can be narrowed to a set of trader ids.
 */
namespace Jalvivex.Risks.TraderState
{
    using System;
    using System.Collections.Generic;
    using Jalvivex.Common.Domain;
    using Jalvivex.Config.Enums;

    /// <summary>
    /// Invariant in T, unlike its covariant base provider interface.
    /// </summary>
    public interface IGenericTraderStateRegistry<T> : IGenericTraderStateProvider<T> where T : IReadonlyTraderState
    {
        T FindOrCreate(SegmentMarketAndLogin segmentMarketAndLogin);

        event EventHandler<TraderStateRegistryEventArgs<T>> Created;

        event EventHandler<TraderStateRegistryEventArgs<T>> Removing;

        void Reset(MajorMarkets market, ISet<string> traderIds = null);
        event Action<MajorMarkets> MarketResetOccured;
    }
}
