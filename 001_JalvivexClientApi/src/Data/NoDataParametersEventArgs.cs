/*
 * Subscription error raised for a ticker and data type when the user lacks data parameters for its
 * trading market; the localized message names that market.
 */
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data
{
    public class NoDataParametersEventArgs : SubscriptionErrorEventArgs
    {
        private readonly TradingMarkets tradingMarket;

        public NoDataParametersEventArgs(string ticker, DataTypes dataType, TradingMarkets tradingMarket) : base(ticker, dataType)
        {
            this.tradingMarket = tradingMarket;
        }

        public override LocalizedString GetMessage()
        {
            return Strings.T("You have no data parameters for {0} market", tradingMarket);
        }
    }
}
