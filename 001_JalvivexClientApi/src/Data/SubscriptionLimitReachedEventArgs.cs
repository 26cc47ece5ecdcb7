/*
 * Subscription error for exceeding the number of tickers that may be watched at once for a data
 * type.
 */
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data
{
    public class SubscriptionLimitReachedEventArgs : SubscriptionErrorEventArgs
    {
        public SubscriptionLimitReachedEventArgs(string ticker, DataTypes dataType, int? subscriptionLimit = null) : base(ticker, dataType)
        {
            // An omitted or null limit becomes 0, and the message then reads "more than 0".
            SubscriptionLimit = subscriptionLimit ?? 0;
        }

        public int SubscriptionLimit { get; private set; }

        public override LocalizedString GetMessage()
        {
            return Strings.T("You are not allowed to watch more than {0} {1} tickers simultaneously.", SubscriptionLimit, DataType);
        }
    }
}
