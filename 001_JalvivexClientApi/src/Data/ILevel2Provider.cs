/*
 * Reads Level 2 quote snapshots for a ticker, either as a list or as the single snapshot for one
 * Exchange feed.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data
{
    /// <summary>
    /// Provides requests to level2 data
    /// </summary>
    public interface ILevel2Provider
    {
        List<L2QuoteSnapShot> GetLevel2QuoteSnapshotList(string ticker);
        L2QuoteSnapShot GetLevel2QuoteSnapshot(string ticker, Exchange feed);
    }
}
