/*
 * Keeps one risk status record per market and login and raises RiskStatusChanged whenever a
 * tracked status may have changed. Records are added by SubscribeOnTraderAndMarket or
 * SubscribeOnSts and removed by UnSubscribe or Dispose. While a record holds a trader state, the
 * provider listens to that state's RiskStatusChanged and forwards it. Records without a state are
 * recalculated from trading parameters when the parameters provider reports a change for their
 * market and login. Every dictionary access goes through _riskLock, and the event is raised while
 * that lock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.ClientApi.Users;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec.RiskStatuses
{
    public sealed class RiskStatusProvider : IRiskStatusProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public event EventHandler<RiskStatusChangedEventArgs> RiskStatusChanged;

        private readonly AlteRorParametersProvider _tradingParametersProvider;

        private readonly object _riskLock = new object();
        /// <summary>
        /// Keyed by market and login only, so a trader has at most one record per market whatever
        /// the segment.
        /// </summary>
        private readonly Dictionary<MarketAndLogin, IImmutableRiskStatusRecord> _storage = new Dictionary<MarketAndLogin, IImmutableRiskStatusRecord>();

        public RiskStatusProvider(AlteRorParametersProvider tradingParametersProvider)
        {
            _tradingParametersProvider = tradingParametersProvider;
            _tradingParametersProvider.ParametersChanged += OnTradingParametersProviderParametersChanged;
        }

        /// <summary>
        /// Detaches from the parameters provider and from every stored trader state before
        /// clearing, so neither source keeps a reference to this provider's handlers.
        /// </summary>
        public void Dispose()
        {
            lock (_riskLock)
            {
                _tradingParametersProvider.ParametersChanged -= OnTradingParametersProviderParametersChanged;
                foreach (var item in _storage)
                {
                    UnsubscribeOnStsRiskStatusChanged(item.Value.Sts);
                }

                _storage.Clear();
            }
        }

        private void OnTradingParametersProviderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
        {
            lock (_riskLock)
            {
                var marketAndLogin = new MarketAndLogin(e.Key.Market, e.Key.Login);
                if (_storage.TryGetValue(marketAndLogin, out var @record))
                {
                    // A record bound to a trader state takes its status from that state's own
                    // event, so parameter changes skip it; only stateless records are recalculated
                    // here.
                    if (@record.Sts != null) { return; }

                    UpdateRiskStatus(@record, e.Parameters);
                    // Listeners are notified after every recalculation, whether or not the status
                    // changed.
                    NotifyRiskStatusChanged(@record);
                }
            }
        }

        private void OnStsRiskStatusChanged(IReadonlyTraderState sts)
        {
            lock (_riskLock)
            {
                if (_storage.TryGetValue(sts.SegmentMarketAndLogin.MarketAndLogin, out var @record))
                {
                    Logger.Debug("Trader risk status updated on server to {0}", @record.Sts.RiskStatus);
                    NotifyRiskStatusChanged(@record);
                }
            }
        }


        private void NotifyRiskStatusChanged(IImmutableRiskStatusRecord @record)
        {
            RiskStatusChanged?.Invoke(this, new RiskStatusChangedEventArgs(@record));
        }

        /// <summary>
        /// Writes through a cast to RiskStatusRecord, which holds because both subscribe methods
        /// store that type. Returns true only when the new status differs from the old one.
        /// </summary>
        private bool UpdateRiskStatus(IImmutableRiskStatusRecord @record, ImmutableTradingParameters parameters)
        {
            var pnl = GetRiskPnl(parameters);
            var oldStatus = @record.RiskStatus;
            var newStatus = CalculateRiskStatus(pnl, parameters, @record);
            Logger.Debug("Trader risk status updated from {0} to {1}", oldStatus, newStatus);
            ((RiskStatusRecord) @record).RiskStatus = newStatus;
            return oldStatus != newStatus;
        }

        /// <summary>
        /// Adds a record only for a new key; for an existing key the call does nothing and leaves
        /// the current state and its subscription in place. A null sts is stored but not subscribed
        /// to.
        /// </summary>
        public void SubscribeOnTraderAndMarket(MajorMarkets market, string traderLogin, ISegmentTraderState sts)
        {
            var key = new MarketAndLogin(market, traderLogin);
            lock (_riskLock)
            {
                if (!_storage.ContainsKey(key))
                {
                    _storage.Add(key,new RiskStatusRecord(key, sts));
                    SubscribeOnStsRiskStatusChanged(sts);
                }
            }
        }

        public void SubscribeOnSts(ISegmentTraderState sts)
        {
            lock (_riskLock)
            {
                var key = sts.GetMarketAndLogin();
                RiskStatusRecord @record;

                // An existing record is kept and rebound: the old state's handler is detached
                // before the new one is attached, so the record never listens to two states.
                if (!_storage.ContainsKey(key))
                {
                    @record = new RiskStatusRecord(key, sts);
                    _storage.Add(key, @record);
                    SubscribeOnStsRiskStatusChanged(sts);
                }
                else
                {
                    @record = (RiskStatusRecord)_storage[key];
                    UnsubscribeOnStsRiskStatusChanged(@record.Sts);
                    @record.Sts = sts;
                    SubscribeOnStsRiskStatusChanged(sts);
                }
            }
        }

        /// <summary>
        /// Unknown keys are ignored; for a known key the state's handler is detached before the
        /// record is removed.
        /// </summary>
        public void UnSubscribe(MajorMarkets market, string traderId)
        {
            lock (_riskLock)
            {
                var key = new MarketAndLogin(market, traderId);
                if (_storage.ContainsKey(key))
                {
                    UnsubscribeOnStsRiskStatusChanged(_storage[key].Sts);
                    _storage.Remove(key);
                }
            }
        }

        private void UnsubscribeOnStsRiskStatusChanged(ISegmentTraderState sts)
        {
            if (sts == null) {return;}
            sts.RiskStatusChanged -= OnStsRiskStatusChanged;
        }

        private void SubscribeOnStsRiskStatusChanged(ISegmentTraderState sts)
        {
            if (sts == null) {return;}
            sts.RiskStatusChanged += OnStsRiskStatusChanged;
        }

        /// <summary>
        /// Two loss lines come from the parameters. With StopLoss 1000 and PctAutoFlat 1.5,
        /// stopLoss is -1000 and the second line is -1500. A pnl of -1600, or a blocked trader,
        /// gives OutOfLimits when risk management is on for the record and CloseOnly otherwise. A
        /// pnl of -1200 gives CloseOnly, and -500 gives WithinRiskLimits. When PctAutoFlat is 1 or
        /// less, the second line is at or above stopLoss, so the CloseOnly band between them is
        /// empty.
        /// </summary>
        private TraderRiskStatus CalculateRiskStatus(
            double pnl,
            ImmutableTradingParameters tradingParameters,
            IImmutableRiskStatusRecord @record)
        {
            var stopLoss = -1.0*tradingParameters.StopLoss;
            var stopLossByTotalPnlLine2 = -1.0*tradingParameters.StopLoss*tradingParameters.PctAutoFlat;
            if (pnl <= stopLossByTotalPnlLine2 || tradingParameters.IsBlocked)
            {
                return @record.IsRiskManagementOn ? TraderRiskStatus.OutOfLimits : TraderRiskStatus.CloseOnly;
            }
            if (pnl <= stopLoss && pnl > stopLossByTotalPnlLine2)
            {
                return TraderRiskStatus.CloseOnly;
            }
            return TraderRiskStatus.WithinRiskLimits;
        }

        private double GetRiskPnl(ImmutableTradingParameters tradingParameters)
        {
            return tradingParameters.RiskStyle == RiskManagementStyle.Intraday ? 0.0 : 0.0;
        }
    }
}
