/*
 * Keeps a registry of client trader states, keyed first by login and then by segment, market and
 * login, and creates each state on demand from the factory using that key's trading parameters.
 * FindOrCreate and the Find overloads reject a key that lacks a segment id, a concrete market or a
 * login before they touch the dictionaries. New states are announced through Created while
 * _addStateLock is held. SubscribeOnSts takes the same lock, so a new state cannot be added
 * between a subscriber's replay of existing states and its attachment to Created. Parameter
 * changes from the provider are pushed into existing states. Dispose detaches from the provider
 * and raises Removing for each state still held.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;
using NLog;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Exec
{
    public class SegmentTraderStateProvider : IGenericTraderStateRegistry<IClientTraderState>, ISegmentTraderStateSubscriptionManager, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IGenericTraderStateFactory<IClientTraderState> _traderStateFactory;
        private readonly ISegmentInfoProvider _segmentInfoProvider;
        private readonly IParametersProvider<ImmutableTradingParameters> _tradingParametersProvider;
        /// <summary>
        /// The outer key is the login, and the inner dictionary holds that login's states by full
        /// key; ContainedUsers exposes the outer keys, while GetAll, Reset and Dispose flatten both
        /// levels.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<SegmentMarketAndLogin, IClientTraderState>> _statesDictionary;
        /// <summary>
        /// Guards both the insertion of a new state and the Created raise, and is shared with
        /// SubscribeOnSts.
        /// </summary>
        private readonly object _addStateLock = new object();

        public SegmentTraderStateProvider(
            IGenericTraderStateFactory<IClientTraderState> traderStateFactory,
            ISegmentInfoProvider segmentInfoProvider,
            IParametersProvider<ImmutableTradingParameters> tradingParametersProvider)
        {
            _traderStateFactory = traderStateFactory;
            _segmentInfoProvider = segmentInfoProvider;
            _tradingParametersProvider = tradingParametersProvider;

            _statesDictionary = new ConcurrentDictionary<string, ConcurrentDictionary<SegmentMarketAndLogin, IClientTraderState>>();

            // Dispose detaches this handler; until then the provider's event keeps this instance
            // reachable.
            tradingParametersProvider.ParametersChanged += OnTradingParametersChanged;
        }

        public void Dispose()
        {
            _tradingParametersProvider.ParametersChanged -= OnTradingParametersChanged;

            // Subscribers get Removing for each state still held, but the dictionaries themselves
            // are left as they are.
            foreach (var sts in _statesDictionary.Values.SelectMany(allStsForUser => allStsForUser.Values))
            {
                RaiseRemoving(sts);
            }
        }

        public event EventHandler<TraderStateRegistryEventArgs<IClientTraderState>> Created;
        public event EventHandler<TraderStateRegistryEventArgs<IClientTraderState>> Removing;
        public event Action<MajorMarkets> MarketResetOccured;

        private void OnTradingParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> args)
        {
            // Uses the validating Find, so a change for a key with no state yet is dropped; a
            // state created later reads the current parameters from the provider in FindOrCreate.
            var sts = Find(args.Key);

            sts?.UpdateTradingParameters(args.Parameters);
        }

        public IEnumerable<string> ContainedUsers => _statesDictionary.Keys;

        public IClientTraderState Find(string login, MajorMarkets market, Guid segmentId)
        {
            return Find(new SegmentMarketAndLogin(segmentId, market, login));
        }

        public IClientTraderState Find(string login, Common.Transport.Tcp.Messages.TradingMarkets tradingMarket)
        {
            // The segment id and the major market are both derived from the one TradingMarkets
            // value.
            return Find(new SegmentMarketAndLogin(tradingMarket.ToGuid(), tradingMarket.ToMajorMarket(), login));
        }

        public IClientTraderState Find(SegmentMarketAndLogin segmentMarketAndLogin)
        {
            return !ValidateSegmentMarketAndLogin(segmentMarketAndLogin) ? null : FindWithoutValidation(segmentMarketAndLogin);
        }

        private IClientTraderState FindWithoutValidation(SegmentMarketAndLogin segmentMarketAndLogin)
        {
            if (!_statesDictionary.TryGetValue(segmentMarketAndLogin.Login, out var allStsForUser))
            {
                return null;
            }

            return !allStsForUser.TryGetValue(segmentMarketAndLogin, out var sts) ? null : sts;
        }

        public IClientTraderState FindOrCreate(SegmentMarketAndLogin segmentMarketAndLogin)
        {
            if (!ValidateSegmentMarketAndLogin(segmentMarketAndLogin))
            {
                return null;
            }

            var sts = FindWithoutValidation(segmentMarketAndLogin);
            if (sts != null)
            {
                return sts;
            }

            // Parameters are looked up by login and segment only, so the market part of the key
            // plays no part in this lookup.
            var tradingParameters = _tradingParametersProvider.FindParameters(segmentMarketAndLogin.Login, segmentMarketAndLogin.SegmentId);
            if (tradingParameters == null)
            {
                logger.Warn("Can't create STS because no trading parameters found [{0}]", segmentMarketAndLogin);

                return null;
            }

            // The state is built outside the lock, so two threads racing on the same new key may
            // each create one; only the instance GetOrAdd stores is returned, and the other never
            // reaches Created.
            sts = _traderStateFactory.CreateInstance(segmentMarketAndLogin, tradingParameters);

            lock (_addStateLock)
            {
                // The login's inner dictionary is created on first use, and no code here removes
                // it.
                var allStsForUser = _statesDictionary.GetOrAdd(segmentMarketAndLogin.Login, traderId => new ConcurrentDictionary<SegmentMarketAndLogin, IClientTraderState>());
                sts = allStsForUser.GetOrAdd(segmentMarketAndLogin, sml => sts, out var added);
                // added is false when another thread stored a state for this key first, and that
                // stored instance is returned.
                if (!added)
                {
                    logger.Debug("Can't add STS because it's already exists [{0}]", segmentMarketAndLogin);

                    return sts;
                }

                // Created is raised under the lock, after the state is visible to Find.
                RaiseCreated(sts);
            }

            return sts;
        }

        private void RaiseCreated(IClientTraderState sts)
        {
            logger.Debug("STS for [{0}] is added to the registry", sts.SegmentMarketAndLogin);
            Created.Raise(this, new TraderStateRegistryEventArgs<IClientTraderState>(sts));
        }

        private void RaiseRemoving(IClientTraderState sts)
        {
            logger.Debug("STS for [{0}] is being removed from the registry", sts.SegmentMarketAndLogin);
            Removing.Raise(this, new TraderStateRegistryEventArgs<IClientTraderState>(sts));
        }

        private static bool ValidateSegmentMarketAndLogin(SegmentMarketAndLogin segmentMarketAndLogin)
        {
            // A key needs a non-empty segment id, a concrete market rather than MajorMarkets.Unknown,
            // and a non-empty login.
            if (segmentMarketAndLogin == null ||
                segmentMarketAndLogin.SegmentId == Guid.Empty ||
                segmentMarketAndLogin.Market == MajorMarkets.Unknown ||
                string.IsNullOrEmpty(segmentMarketAndLogin.Login))
            {
                logger.Error("Invalid call - {0}", segmentMarketAndLogin);
                return false;
            }

            return true;
        }

        private IEnumerable<IClientTraderState> GetAllByUserId(params string[] usersIds)
        {
            // A null or empty list yields nothing, and the segment provider is not consulted.
            if (usersIds == null || !usersIds.Any())
            {
                yield break;
            }

            // Existing states are replayed by probing every segment and each of its major markets
            // for each user, so a state is found here only if the segment info provider lists its
            // segment and market.
            foreach (var segment in _segmentInfoProvider.GetAllSegments())
            {
                foreach (var market in _segmentInfoProvider.GetMajorMarkets(segment))
                {
                    foreach (var userId in usersIds)
                    {
                        var sts = Find(userId, market, segment);

                        if (sts != null)
                        {
                            yield return sts;
                        }
                    }
                }
            }
        }

        public IEnumerable<IClientTraderState> GetAll()
        {
            return _statesDictionary.Values.SelectMany(allStsForUser => allStsForUser.Values);
        }

        public void Reset(MajorMarkets market)
        {
            Reset(market, null);
        }

        /// <summary>
        /// A null traderIds resets every state in the market, which is what Reset(market) passes;
        /// otherwise only states whose TraderName is in the set are reset. For example,
        /// Reset(market, {"a"}) skips trader "b" in that market and every state in other markets.
        /// </summary>
        public void Reset(MajorMarkets market, ISet<string> traderIds)
        {
            foreach (var sts in _statesDictionary.Values.SelectMany(allStsForUser => allStsForUser.Values))
            {
                if (sts.Market != market)
                {
                    continue;
                }

                if (traderIds != null && !traderIds.Contains(sts.TraderName))
                {
                    continue;
                }

                sts.Reset();
            }
        }

        public void SubscribeOnSts(Action<ISegmentTraderState> action, string traderId)
        {
            // The lowercased login is used both for the replay lookup and for the TraderName
            // comparison in the handler.
            traderId = traderId.ToLowerInvariant();

            lock (_addStateLock)
            {
                // ToList runs the lazy iterator to the end before any action is invoked.
                var existSts = GetAllByUserId(traderId).ToList();
                foreach (var sts in existSts)
                {
                    action(sts);
                }

                // Each call adds a handler that stays attached, and the action runs on the thread
                // calling FindOrCreate while that thread holds _addStateLock.
                Created += (sender, args) =>
                {
                    if (args.TraderState.TraderName == traderId)
                    {
                        action(args.TraderState);
                    }
                };
            }
        }
    }
}
