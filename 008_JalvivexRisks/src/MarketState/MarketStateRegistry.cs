/*
 * Owns one MarketState per active market, stored in arrays indexed by the market's enum value, and
 * exposes them by market or by ticker. At construction it applies the configured cover
 * destinations as autoflat destinations, subscribes to the easy-to-borrow and low-ADV list
 * managers, and loads both lists once. Each later Updated event regroups the whole list by market
 * and replaces the data of every state. Dispose only unsubscribes those handlers. Setters such as
 * SetAvailability forward to the matching MarketState, which raises its own change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Custom;
using Jalvivex.Config.Enums;
using Jalvivex.Config.Storage;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.Risks.MarketState
{
    public class MarketStateRegistry : IMarketStateRegistry, IAutoflatIndicatorsRegistry, IDisposable
    {
        /// <summary>
        /// Only active markets get a state. Both update loops skip null slots.
        /// </summary>
        private readonly MarketState[] _states;
        private readonly MarketAutoflatIndicator[] _autoflatIndicators;
        private readonly IEasyToBorrowListManager _etbListManager;
        private readonly ILowAverageDayVolumeListManager _lowAdvListManager;
        private bool _isDisposed;

        public MarketStateRegistry(
            IEasyToBorrowListManager etbListManager,
            ILowAverageDayVolumeListManager lowAdvListManager,
            IMarketStateRegistrySettingsStorage settings)
        {
            // ToDictionary throws on a duplicate key, so each market may appear only once in the
            // cover destination settings.
            var coverDestinationSettings = settings.CoverDestinationSettings.ToDictionary(k => k.Market, v => v.String);
            _etbListManager = etbListManager;
            _lowAdvListManager = lowAdvListManager;

            _states = MarketsUtils.ProduceMarketIndexedArray<MarketState>();
            _autoflatIndicators = MarketsUtils.ProduceMarketIndexedArray<MarketAutoflatIndicator>();
            foreach (var market in MarketsUtils.ActiveMarkets)
            {
                var state = new MarketState(market);
                _states[(int)market] = state;
                // Each indicator wraps the same MarketState instance that is stored in _states.
                _autoflatIndicators[(int) market] = new MarketAutoflatIndicator(state);

                string destinationList;
                if (coverDestinationSettings.TryGetValue(market, out destinationList))
                {
                    // Sets AutoFlatDestination, not DestinationList. Markets without a setting
                    // keep using the first default destination.
                    _states[(int) market].AutoFlatDestination = destinationList;
                }
            }

            // The two initial calls below fill the borrow and ADV data before the constructor
            // returns. Later changes arrive through these handlers.
            _etbListManager.Updated += OnEasyToBorrowListUpdated;
            _lowAdvListManager.Updated += OnLowAdvListUpdated;
            UpdateEasyToBorrow();
            UpdateAdv();
        }

        public void Dispose()
        {
            // A second call does nothing. The market states are left as they are.
            if (_isDisposed) return;

            _etbListManager.Updated -= OnEasyToBorrowListUpdated;
            _lowAdvListManager.Updated -= OnLowAdvListUpdated;
            _isDisposed = true;
        }

        public IMarketState this[MajorMarkets market]
        {
            // The enum value cast to int indexes the array directly.
            get { return _states[(int) market]; }
        }

        IAutoflatIndicator IAutoflatIndicatorsRegistry.this[MajorMarkets market]
        {
            get { return _autoflatIndicators[(int) market]; }
        }

        public IMarketState this[string ticker]
        {
            // Resolves the ticker's market with GetMarket and returns that market's state.
            get { return this[ticker.GetMarket()]; }
        }

        public bool IsAvailable(MajorMarkets market)
        {
            return this[market].IsAvailable;
        }

        public MarketTradingSessionState GetMarketState(string symbol)
        {
            return this[symbol.GetMarket()].GetMarketState();
        }

        public void SetAvailability(MajorMarkets market, bool isAvailable)
        {
            this[market].IsAvailable = isAvailable;
        }


        public void SetMarketState(MarketTradingSessionState marketTradingSessionState, MajorMarkets market)
        {
            this[market].SetMarketState(marketTradingSessionState);
        }

        public Dictionary<MajorMarkets, string[]> GetDestinationsForAllMarkets()
        {
            var destinations = new Dictionary<MajorMarkets, string[]>();
            foreach (var market in MarketsUtils.ActiveMarkets)
            {
                // Reads DestinationList, so markets without a custom list report their defaults.
                destinations.Add(market, _states[(int)market].DestinationList);
            }
            return destinations;
        }

        public void SetAutoflatState(bool autoflatState, MajorMarkets market)
        {
            this[market].IsAutoflatEnabled = autoflatState;
        }

        private void OnEasyToBorrowListUpdated(object sender, EventArgs e)
        {
            UpdateEasyToBorrow();
        }

        private void OnLowAdvListUpdated(object sender, EventArgs e)
        {
            UpdateAdv();
        }

        private void UpdateEasyToBorrow()
        {
            // Groups tickers by market, then removes duplicate tickers within each market with a
            // second GroupBy, so ToDictionary never sees a duplicate key. Every listed ticker maps
            // to ETB. Example: [A, A, B] in one market gives {A=ETB, B=ETB}.
            var etbListsByMarket = _etbListManager
                .GetList()
                .GroupBy(t => t.GetMarket())
                .ToDictionary(g => g.Key, g => g.GroupBy(t => t).ToDictionary(ticker => ticker.Key, ticker => BorrowState.ETB));

            foreach (var marketState in _states)
            {
                if (marketState != null)
                {
                    Dictionary<string, BorrowState> list;
                    // A market absent from the list gets a new empty map, which GetBorrowState
                    // reads as every symbol ETB, not HTB.
                    marketState.SetBorrowState(etbListsByMarket.TryGetValue(marketState.Market, out list) ? list : new Dictionary<string, BorrowState>());
                }
            }
        }

        private void UpdateAdv()
        {
            // The HashSet removes duplicate tickers within each market.
            var advListsByMarket = _lowAdvListManager
                .GetList()
                .GroupBy(t => t.GetMarket())
                .ToDictionary(g => g.Key, g => new HashSet<string>(g));

            foreach (var marketState in _states)
            {
                if (marketState != null)
                {
                    HashSet<string> set;
                    // A market with no listed tickers gets an empty set, so it reports no symbol
                    // as low-ADV.
                    marketState.SetLowAdvState(advListsByMarket.TryGetValue(marketState.Market, out set) ? set : new HashSet<string>());
                }
            }
        }
    }
}
