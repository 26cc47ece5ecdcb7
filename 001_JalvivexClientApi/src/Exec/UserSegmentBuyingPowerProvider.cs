/*
 * Exposes buying power figures for one client trader state and turns its activity into change
 * notifications. Any order activation or deactivation, position change or reset on the state
 * raises OnBpChanged. A parameters change for this state's key replaces the cached trading
 * parameters and raises OnBpSettingsChanged. Dispose detaches every handler attached in the
 * constructor, which the owner must call to stop these notifications.
 */
using System;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using NLog;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Exec
{
    public class UserSegmentBuyingPowerProvider : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IClientTraderState sts;

        private readonly ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider;
        /// <summary>
        /// Cached parameters, filled lazily by GetBuyingPower or replaced by a matching
        /// ParametersChanged event.
        /// </summary>
        private ImmutableTradingParameters traderParameters;

        public UserSegmentBuyingPowerProvider(
            IClientTraderState sts,
            ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider)
        {
            this.sts = sts;

            // Activation and deactivation share one handler because both only signal a buying
            // power change.
            sts.OrderActivated += OnSegmentTraderStateOrderStatusChanged;
            sts.OrderDeactivated += OnSegmentTraderStateOrderStatusChanged;
            sts.PositionChanged += OnSegmentTraderStatePositionChanged;
            sts.ResetOccurred += OnSegmentTraderStateResetOccurred;

            this.traderParametersProvider = traderParametersProvider;
            traderParametersProvider.ParametersChanged += OnTraderParametersProviderTraderParametersChanged;
        }

        private void OnSegmentTraderStateResetOccurred(object sender, EventArgs e)
        {
            RaiseBpChanged();
        }

        public void Dispose()
        {
            sts.OrderActivated -= OnSegmentTraderStateOrderStatusChanged;
            sts.OrderDeactivated -= OnSegmentTraderStateOrderStatusChanged;
            sts.PositionChanged -= OnSegmentTraderStatePositionChanged;
            sts.ResetOccurred -= OnSegmentTraderStateResetOccurred;

            traderParametersProvider.ParametersChanged -= OnTraderParametersProviderTraderParametersChanged;
        }

        public SegmentMarketAndLogin SegmentMarketAndLogin => sts.SegmentMarketAndLogin;

        public event EventHandler OnBpChanged;
        public event EventHandler OnBpSettingsChanged;

        private void OnSegmentTraderStateOrderStatusChanged(object sender, IReadonlyOrder order)
        {
            RaiseBpChanged();
        }

        private void OnSegmentTraderStatePositionChanged(IReadonlyPosition position)
        {
            RaiseBpChanged();
        }

        private void OnTraderParametersProviderTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> args)
        {
            // Changes for any other segment, market and login key are ignored.
            if (SegmentMarketAndLogin.Equals(args.Key))
            {
                traderParameters = args.Parameters;
                OnBpSettingsChanged.Raise(this);
            }
        }

        public double GetUsedBuyingPower()
        {
            try
            {
                return sts.GetUsedBuyingPower();
            }
            catch (Level1QuoteUndefinedException)
            {
                return 0;
            }
        }

        public double GetBuyingPower()
        {
            // Parameters are looked up by segment id on first use. While none exist, the lookup
            // repeats on every call and the result is NaN, which lets callers tell missing
            // settings apart from a DayBP of zero.
            if (traderParameters == null)
            {
                traderParameters = traderParametersProvider.FindParameters(sts.SegmentId);
            }
            if (traderParameters == null)
            {
                return double.NaN;
            }

            return traderParameters.DayBP;
        }

        public double GetLeftBuyingPower()
        {
            try
            {
                return sts.GetLeftBuyingPower();
            }
            catch (Level1QuoteUndefinedException)
            {
                return 0;
            }
        }

        private void RaiseBpChanged()
        {
            // The check keeps the two state queries, which may themselves hit the quote fallback,
            // off the notification path unless tracing is enabled.
            if (logger.IsTraceEnabled)
            {
                logger.Trace("{0} - BpUsed:{1}, BpLeft:{2}", sts.SegmentMarketAndLogin, GetUsedBuyingPower(), GetLeftBuyingPower());
            }

            OnBpChanged.Raise(this);
        }
    }
}
