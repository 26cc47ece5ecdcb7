/*
 * Plain OHLCV provider that overrides none of the filter hooks. It therefore keeps every non-zero
 * history bar and every live print, and only fixes the settings type.
 */
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.Service;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlcv
{
    public class OhlcvDataProvider : BaseOhlcvDataProvider<OhlcvProviderSettings>
    {
        /// <summary>
        /// All dependencies are passed straight to the base constructor unchanged.
        /// </summary>
        public OhlcvDataProvider(OhlcvProviderSettings settings, IBus bus, IDataService dataService, ILevel1PushProvider level1Provider,
            IDelayedUnsubscriptionManager unsubscriptionManager, ITimeService timeService, ISymbolsService symbolsService, IResponseService responseService)
            : base(settings, bus, dataService, level1Provider, unsubscriptionManager, timeService, symbolsService, responseService)
        {
        }
    }
}
