/*
 * Parent link data service. It changes the link from partial link info, and hands cached Level 1
 * quotes and Level 2 snapshots to a given handler.
 */
using Jalvivex.ClientApi.Data.Events;
using System;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    public interface IParentLinkDataService : ILinkDataService, IDisposable
    {
        void SetLink(PartialLinkInfo changedLinkInfo);
        void GetLevel1QuoteFromCache(EventHandler<Level1QuoteEventArgs> handler);
        void GetLevel2QuotesFromCache(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler);
    }
}
