/*
 * Holds the live state of one market: trading session state, availability, the autoflat switch,
 * order destinations, positions per account and symbol, borrow states and low-ADV symbols. Setting
 * the session state, availability or autoflat raises MarketStateChanged. Availability and autoflat
 * raise it only when the value actually changes, while every session-state set raises it.
 * MarketStateRegistry replaces the borrow and low-ADV data wholesale when its lists update.
 * Destinations fall back to a default list based on the market when none are set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.MarketState
{
	public class MarketState : IMarketState
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
	    /// <summary>
	    /// Default destinations for USMARKET and USUSDT. The same array instance is returned each
	    /// time.
	    /// </summary>
	    private static readonly string[] UsDestinations = new[] { "SMARTTV", "EDGA" };
        private string _autoFlatDestination;
        /// <summary>
        /// Keyed by symbol and native account. A later SetPosition for the same pair replaces the
        /// earlier position.
        /// </summary>
        private readonly IDictionary<NativeAccountIdAndSymbol, TotalPositionOnMarket> _positions = new ConcurrentDictionary<NativeAccountIdAndSymbol, TotalPositionOnMarket>();
		private MarketTradingSessionState _marketTradingSessionState;
        private bool _isAvailable;
        private bool _isAutoflatEnabled;
        private string[] _destinationList;

        /// <summary>
        /// Starts empty, and an empty map makes GetBorrowState report every symbol as ETB until the
        /// registry supplies a list.
        /// </summary>
        private Dictionary<string, BorrowState> _borrowState;
        private ISet<string> _advs; 		

		public MarketState(MajorMarkets market)
		{
			Market = market;
			_borrowState = new Dictionary<string, BorrowState>();
		    _advs = new HashSet<string>();
		}

        /// <summary>
        /// Raises MarketStateChanged on every call, even when the new state equals the old one.
        /// </summary>
        public void SetMarketState(MarketTradingSessionState newState)
        {
            _marketTradingSessionState = newState;
            Logger.Info("{0} market: TradingSessionState changed to {1}", Market, newState);
            RaiseMarketStateChanged();
        }

	    public MajorMarkets Market { get; private set; }

	    public event EventHandler MarketStateChanged;

	    public bool IsAvailable
	    {
	        get { return _isAvailable; }
	        set
	        {
                // Compared before assigning, so setting the same value again neither logs nor
                // raises the event.
                var isChanged = _isAvailable != value;
	            _isAvailable = value;

                if (!isChanged) return;

	            Logger.Info("{0} market: IsAvailable changed to {1}", Market, _isAvailable);
                RaiseMarketStateChanged();
	        }
	    }

	    private void RaiseMarketStateChanged()
	    {
	        // The null check skips raising when no handler is subscribed.
	        if (MarketStateChanged != null) MarketStateChanged(this, EventArgs.Empty);
	    }

	    public bool IsAutoflatEnabled
	    {
	        get { return _isAutoflatEnabled; }
	        set
	        {
                var isChanged = _isAutoflatEnabled != value;
	            _isAutoflatEnabled = value;

                if (!isChanged) return;

	            Logger.Info("{0} market: Autoflat changed to {1}", Market, _isAutoflatEnabled ? "On" : "Off");
                RaiseMarketStateChanged();
	        }
	    }

	    public string[] DestinationList
        {
            // An unset list or a list set to null falls back to the market default, so the getter
            // never returns null.
            get { return _destinationList ?? GetDefaultDestinationList(); }
            set { _destinationList = value; }
        }

        private string[] GetDefaultDestinationList()
	    {
            // Examples: USMID gives ["NYSE"]; a market without a case gets a one-element list
            // holding its enum name.
            switch (Market)
            {
                case MajorMarkets.USMARKET:
                case MajorMarkets.USUSDT:
                    return UsDestinations;

                case MajorMarkets.USMID:
                    return new[] { "NYSE" };

                default:
		            return new[] { Market.ToString() };
            }
	    }

	    public string AutoFlatDestination
        {
            // Without an explicit destination, the first DestinationList entry is used, for
            // example SMARTTV on USMARKET. A custom empty list leaves index 0 out of range.
            get { return _autoFlatDestination ?? DestinationList[0]; }
            set { _autoFlatDestination = value; }
        }

        /// <summary>
        /// Only positions are cleared. Borrow, ADV, availability, autoflat and destination settings
        /// stay as they are.
        /// </summary>
        public void Clear()
        {
            _positions.Clear();
        }

        public TotalPositionOnMarket GetPosition(string symbol, string nativeAccountId)
        {
            TotalPositionOnMarket pos;
            // Returns null when no position is stored for the symbol and account pair.
            _positions.TryGetValue(new NativeAccountIdAndSymbol(symbol, nativeAccountId), out pos);
            return pos;
        }

        public IDictionary<NativeAccountIdAndSymbol, long> Positions
        {
            // Returns a new dictionary of quantities only, so changes to it do not reach the
            // stored positions.
            get { return _positions.ToDictionary(x => x.Key, x => x.Value.Quantity); }
        }

        public void SetPosition(TotalPositionOnMarket pos)
        {
            // The key is built from the position's own Symbol and NativeAccount, so a null account
            // forms its own key.
            _positions[new NativeAccountIdAndSymbol(pos.Symbol, pos.NativeAccount)] = pos;
        }

        public void SetBorrowState(Dictionary<string, BorrowState> info)
        {
            // The given dictionary replaces the previous one and is kept as passed.
            _borrowState = info;
            Logger.Debug("Borrow state for {0} is [{1}]", Market, String.Join(", ", info.Select(x => String.Format("{0}={1}", x.Key, x.Value))));
        }

        /// <summary>
        /// Three cases. An empty map means no list was loaded, so the symbol is ETB. A symbol
        /// missing from a non-empty map is HTB. Otherwise the stored state is returned. Example
        /// with map {A=ETB}: A gives ETB and B gives HTB.
        /// </summary>
        public BorrowState GetBorrowState(string symbol)
        {
            BorrowState res;
            if (!_borrowState.Any())
            {
                return BorrowState.ETB;
            }
            if (!_borrowState.TryGetValue(symbol, out res))
            {
                return BorrowState.HTB;
            }
            return res;
        }

        public void SetLowAdvState(ISet<string> advs)
        {
            _advs = advs;
            Logger.Debug("LowAdv for market {0} are [{1}]", Market, String.Join(", ", _advs));
        }

        public bool GetLowAdvState(string symbol)
        {
            // True only for symbols in the most recently supplied set; an empty set gives false
            // for every symbol.
            return _advs.Any() && _advs.Contains(symbol);
        }

        public MarketTradingSessionState GetMarketState()
        {
            return _marketTradingSessionState;
        }

        public override string ToString()
	    {
            // DestinationList and Positions go through default object formatting here, so the text
            // shows their type names rather than their contents.
            return String.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11}", 
				"Market", Market,
				"IsAvailable", IsAvailable,
				"IsAutoflatEnabled", IsAutoflatEnabled,
				"DestinationList", DestinationList,
				"AutoFlatDestination", AutoFlatDestination,
				"Positions", Positions);
	    }
	}
}
