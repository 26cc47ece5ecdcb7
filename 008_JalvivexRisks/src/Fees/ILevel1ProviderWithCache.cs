/*
 * Extends the level 1 quote provider with adding a quote and removing one by ticker.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.Fees
{
    public interface ILevel1ProviderWithCache : ILevel1Provider
    {
        void AddLevel1Quote(Level1Quote quote);
        void RemoveLevel1Quote(string ticker);
    }
}
