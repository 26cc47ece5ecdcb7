/*
 * Returns the current NYSE imbalance updates as a list.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data
{
    public interface IImbalancesProvider
    {
        List<NYSEImbalanceUpdate> GetImbalances();
    }
}
