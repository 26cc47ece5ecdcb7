/*
 * Exposes the TradingMode an identity runs under, as a read-only property.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Auth
{
    public interface ITradingModeIdentity
    {
        TradingMode TradingMode { get; }
    }
}
