/*
 * Keeps the penny stock fee settings for one market current by polling a statements service in the
 * background. Start launches a loop that fetches the settings, publishes them as one immutable
 * FeeSettings object, then waits an hour; on failure it retries after a growing delay. Stop
 * cancels the loop. Get returns the latest settings to any thread, or null before the first
 * success or when no URL is configured.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Newtonsoft.Json;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public interface IPennyStockFeeSettingsProvider
    {
        FeeSettings Get();

        /// <summary>
        /// Immutable pair of price threshold and per-share rate, replaced as a whole so a reader
        /// never mixes values from two fetches.
        /// </summary>
        public class FeeSettings
        {
            public readonly double ExecPriceLte;
            public readonly double RatePerShare;

            public FeeSettings(double execPriceLte, double ratePerShare)
            {
                ExecPriceLte = execPriceLte;
                RatePerShare = ratePerShare;
            }

            public override string ToString()
            {
                return $"{nameof(this.ExecPriceLte)}: {ExecPriceLte}, {nameof(this.RatePerShare)}: {RatePerShare}";
            }
        }
    }

    public abstract class PennyStockFeeSettingsProvider : IPennyStockFeeSettingsProvider
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string _statementsUrl;
        private readonly MajorMarkets _market;

        /// <summary>
        /// Volatile so a Get on another thread sees the reference the polling loop last wrote.
        /// </summary>
        private volatile IPennyStockFeeSettingsProvider.FeeSettings _feeSettings;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        protected PennyStockFeeSettingsProvider(MajorMarkets market, string statementsUrl)
        {
            _market = market;
            _statementsUrl = statementsUrl;
        }

        public void Start()
        {
            // The token passed to Task.Run only keeps the task from starting if Stop came first;
            // once running, the loop checks the source itself.
            Task.Run(async () =>
                {
                    // With no URL the loop never runs and Get keeps returning null.
                    if (string.IsNullOrEmpty(_statementsUrl))
                    {
                        logger.Info("PennyStockFeeCalculator didn't start, because of statementsUrl is null or empty");
                        return;
                    }

                    int unsuccessfulInARow = 0;
                    // The request uses a fixed path, with the market, converted to its real-money
                    // statements name, as the query.
                    var statementsGetFeeUrl = new UriBuilder(_statementsUrl)
                    {
                        Path = "/api/pennyStockFee/settings",
                        Query = $"market={MarketsUtils.ConvertToStatementsMarket(_market.ToTradingMarket(TradingMode.RealMoney), nameof(Start))}",
                    }.ToString();

                    // Cancellation is checked only here, and the delays below ignore the token, so
                    // Stop takes effect after any pending wait, up to an hour, has passed.
                    while (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        using (var httpClient = new HttpClient())
                        {
                            try
                            {
                                var response = await httpClient.GetAsync(statementsGetFeeUrl);
                                if (response.IsSuccessStatusCode)
                                {
                                    var resultAsStr = await response.Content.ReadAsStringAsync();
                                    var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultAsStr);
                                    logger.Info("Got response about PennyStocksSettings. #market {}, #response {}", _market, result);
                                    // A missing key or an unparsable body throws and is counted as
                                    // a failure by the catch below.
                                    _feeSettings = new IPennyStockFeeSettingsProvider.FeeSettings(Convert.ToDouble(result["priceLessOrEqual"]), Convert.ToDouble(result["feePerShare"]));
                                    Interlocked.Exchange(ref unsuccessfulInARow, 0);

                                    logger.Info("Successfully fetch PennyStockFeeSettings from statements. #market: {}, #feeSettings {}", _market, _feeSettings);
                                    // After a success the settings are refreshed once an hour.
                                    await Task.Delay(TimeSpan.FromHours(1));
                                    continue;
                                }

                                Interlocked.Increment(ref unsuccessfulInARow);
                                logger.Error("Request failed with #status code: {}, #response: {}. Attempt: {}", response.StatusCode, response, unsuccessfulInARow);
                                // A non-success status also counts as a failure and backs off,
                                // capped at 30 seconds.
                                await Task.Delay(Math.Min((int)TimeSpan.FromMilliseconds(500 * unsuccessfulInARow++).TotalMilliseconds, 30000));
                            }
                            catch (Exception ex)
                            {
                                Interlocked.Increment(ref unsuccessfulInARow);
                                logger.Error(ex, "Request failed with exception. Attempt: {}", unsuccessfulInARow);
                                // The wait is 500 ms times the failure counter, capped at 30 s: a
                                // counter of 3 waits 1.5 s, and 60 or more waits 30 s.
                                await Task.Delay(Math.Min((int)TimeSpan.FromMilliseconds(500 * unsuccessfulInARow).TotalMilliseconds, 30000));
                            }
                        }
                    }
                },
                _cancellationTokenSource.Token);
        }

        public void Stop()
        {
            _cancellationTokenSource.Cancel();
        }

        public IPennyStockFeeSettingsProvider.FeeSettings Get()
        {
            return _feeSettings;
        }
    }
}
