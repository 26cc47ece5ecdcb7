/*
 * Holds the selected trading mode in a settable property for ITradingModeIdentity readers.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Auth
{
    public class TradingModeStorage : ITradingModeIdentity
    {
        public TradingMode TradingMode { get; set; }
    }
}
