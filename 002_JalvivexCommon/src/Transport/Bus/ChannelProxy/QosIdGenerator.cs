/*
 * Derives a key string for quote messages: a BidAskQuote with symbol "ABC" gives "ABC-BidAsk", and
 * any other object, including null, gives null.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    public static class QosIdGenerator
    {
        public static string GenerateQosId(object message)
        {
            if (message is BidAskQuote)
                return ((BidAskQuote) message).Symbol + "-BidAsk";
            return null;
        }
    }
}
