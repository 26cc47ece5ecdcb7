/*
 * Execution query service linked by a string. It finds active orders by segment id and symbol, and
 * a position by segment id and ticker.
 */
using Jalvivex.ClientApi.Exec;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Execution
{
    public interface ILinkableExecutionQueryService : ILinkableService<string>, IExecutionQueryService
    {
        ICollection<IReadonlyOrder> GetActiveOrders(Guid segmentId, string symbol);
        IReadonlyPosition FindPosition(Guid segmentId, string ticker);
    }
}
