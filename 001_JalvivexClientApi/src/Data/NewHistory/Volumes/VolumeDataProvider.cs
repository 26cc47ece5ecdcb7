/*
 * Turns OHLCV bars from a market-state-filtering provider into volume points tagged Up or Down,
 * optionally in lots using the lot size from the level-1 quote cache. The constructor builds the
 * inner provider's settings from this provider's ticker, interval and event types.
 * GetDecimalDigits reports how many fractional digits the volumes need.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Data.NewHistory.L1Q;
using Jalvivex.ClientApi.Data.NewHistory.MktStateFilteringOhlcv;
using Jalvivex.ClientApi.Data.NewHistory.Ohlcv;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Threading.Tasks;

namespace Jalvivex.ClientApi.Data.NewHistory.Volumes
{
    using IDataResult = IDataResult<DateTime, VolumeDataPoint>;

    public class VolumeDataProvider : Level1QuoteForwardingDataProvider<VolumeDataPoint, OhlcvDataPoint, MktStateFilteringOhlcvDataProvider, 
                                                                        MktStateFilteringOhlcvProviderSettings, VolumeProviderSettings>
    {
        public VolumeDataProvider(VolumeProviderSettings settings,
                                  IHistoryDataManager historyDataManager,
                                  ILevel1PushProvider level1PushProvider) : base(settings, new MktStateFilteringOhlcvProviderSettings(settings.Ticker, settings.Interval, settings.EventTypes), 
                                  historyDataManager,
                                  level1PushProvider)
        {
        }

        protected override VolumeDataPoint? ConvertPoint(OhlcvDataPoint ohlcvPoint)
        {
            // A bar whose open equals its close counts as Up; only a strictly falling bar is Down.
            BarType barType = ohlcvPoint.Open > ohlcvPoint.Close ? BarType.Down : BarType.Up;
            
            // Reading LotSizeTask.Result blocks until the lot size is known; e.g. volume 2500 with
            // lot size 100 gives 25 lots.
            return Settings.ShowSizeInLots
                ? new VolumeDataPoint(ohlcvPoint.X, ohlcvPoint.Volume / Level1Cache.LotSizeTask.Result, barType)
                : new VolumeDataPoint(ohlcvPoint, barType);
        }

        public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler)
        {
            // Whole shares or whole lots need no fractional digits, so 0 is reported at once and
            // null is returned.
            if (!Settings.ShowSizeInLots || !Settings.ShowFractionalLots)
            {
                dataHandler(this, -1, 0);
                return null;
            }
            var tokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = tokenSource.Token;
            Level1Cache.LotSizeTask.ContinueWith(t =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The digit count comes from the lot size: log10 of 100 is 2, so two digits; the
                // cast truncates, so a lot size of 50 gives 1.
                dataHandler(this, -1, (int)Math.Log10(t.Result));
            }, cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
          
            return new DisposableCancellationTokenSourceAdapter(tokenSource);
        }
    }
}
