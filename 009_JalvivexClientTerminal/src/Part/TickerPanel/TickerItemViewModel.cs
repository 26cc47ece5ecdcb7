/*
 * Wraps a FinancialInstrument as an enabled ticker-list entry. The full symbol becomes Ticker, the
 * inner part of the symbol becomes the shown Text, the market is taken from the symbol, and the
 * instrument name becomes Description, all fixed at construction.
 */
namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
    using System.Windows;
    using Jalvivex.Config.Enums;
    using Common.Transport.Tcp.Messages.Data;
    using Common.Utils;
    using Config.Reader.Impl.Inpc;
    using Framework;

    public class TickerItemViewModel : TickerItemViewModelBase
    {
        private readonly string _text;

        public TickerItemViewModel(FinancialInstrument ticker)
        {
            this.Ticker = ticker.Symbol;
            this._text = ticker.Symbol.GetInnerSymbol();
            this.Market = ticker.Symbol.GetMarket();
            this.Description = ticker.Name;
        }

        public override string Text => _text;

        public override string Description { get; }

        public override string Ticker { get; }

        public override MajorMarkets Market { get; }

        public override bool IsEnabled => true;

        /// <summary>
        /// Returns the same string as Text, so anything that prints the item shows what the list
        /// shows.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}
