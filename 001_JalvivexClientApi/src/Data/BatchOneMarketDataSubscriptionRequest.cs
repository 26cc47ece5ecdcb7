/*
 * Carries one market, one data type and a list of symbols for a batch subscription. The setters
 * are protected, so after construction only derived types can change them, and the protected
 * constructor lets those types fill the values in themselves.
 */
using System.Collections.Generic;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data
{
    public class BatchOneMarketDataSubscriptionRequest
    {
        public DataType DataType { get; protected set; }
        public List<string> SymbolsList { get; protected set; }
        public MajorMarkets Market { get; protected set; }

        protected BatchOneMarketDataSubscriptionRequest()
        {
        }

        public BatchOneMarketDataSubscriptionRequest(MajorMarkets market, DataType dataType, List<string> symbolsList)
        {
            Market = market;
            DataType = dataType;
            SymbolsList = symbolsList;
        }

        public override string ToString()
        {
            return $"DataType:{DataType}, SymbolsList:{SymbolsList.SafeSurroundAndJoin(", ", "[", "]")}, Market:{Market}";
        }
    }
}
