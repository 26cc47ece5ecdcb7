/*
 * Presents market state as an autoflat indicator. Subscribing to StateChanged attaches the handler
 * directly to MarketStateChanged, so the indicator keeps no handlers of its own. IsOn is true only
 * during the main session, with autoflat enabled and the market state available.
 */
using System;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.Risks.MarketState
{
    public class MarketAutoflatIndicator : IAutoflatIndicator
    {
        public MarketAutoflatIndicator(IMarketState marketState)
        {
            _marketState = marketState;
        }

        public event EventHandler StateChanged
        {
            add { _marketState.MarketStateChanged += value; }
            remove { _marketState.MarketStateChanged -= value; }
        }

        public bool IsAvailable => _marketState.IsAvailable;
        public bool IsOn
            => _marketState.GetMarketState() == MarketTradingSessionState.MainSession
            && _marketState.IsAutoflatEnabled
            && _marketState.IsAvailable;

        private readonly IMarketState _marketState;

        public override string ToString()
        {
            return $"{nameof(IsAvailable)}: {IsAvailable}, {nameof(IsOn)}: {IsOn}";
        }
    }
}
