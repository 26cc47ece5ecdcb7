/*
 * Holds the current price and size formatters for one ticker and rebuilds them when the ticker,
 * the user options or the quote metadata change, raising an event so the views redraw. In
 * market-driven mode the ticker's market decides: for markets where
 * MarketsUtils.IsLotSizeConvertable is true, sizes are shown in fractional lots and prices per
 * lot, and the three option setters throw. Otherwise the SizeUnits, ShowFractionalLots and
 * ShowLotPrice fields feed the settings. UpdateBy takes decimals and lot size from a Level1Quote.
 * FormatSize and FormatPrice delegate to whichever formatter objects are current. Both redraw
 * events are raised from the constructor, before any handler can be attached.
 */
#region

using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

#endregion

namespace Jalvivex.ClientTerminal.Framework.Formatting {
    public class SizesPricesFormatter {
        /// <summary>
        /// Raised after every size-settings rebuild, even when the rebuilt settings equal the old
        /// ones.
        /// </summary>
        public event EventHandler RedrawSizesAndVolumesRequired;
        public event EventHandler RedrawPricesRequired;

        private SizeSettings sizeSettings;
        private PriceFormatter priceFormatter;
        private readonly bool marketDriven;
        private MajorMarkets market;
        private int priceIncrementDecimals;
        private double lotSize;
        private string ticker;
        private SizeUnits sizeUnits;
        private bool showFractionalLots;
        private bool showLotPrice;

        /// <summary>
        /// The defaults are shares, lot size 1 and 0 decimals; building both formatters here keeps
        /// FormatSize and FormatPrice from meeting a null formatter.
        /// </summary>
        public SizesPricesFormatter(bool marketDriven) {
            this.marketDriven = marketDriven;
            sizeUnits = SizeUnits.Shares;
            market = MajorMarkets.Unknown;
            lotSize = 1;
            priceIncrementDecimals = 0;
            showFractionalLots = false;
            showLotPrice = false;
            
            UpdateSizeFormatter();
            UpdatePriceFormatter();
        }

        protected virtual void RaiseRedrawSizesAndVolumesRequired() {
            var handler = RedrawSizesAndVolumesRequired;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void RaiseRedrawPricesRequired() {
            var handler = RedrawPricesRequired;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public string Ticker {
            get { return ticker; }
            set {
                if (ticker == value) return;
                ticker = value;
                // The market is derived from the ticker string, and the price formatter is always
                // rebuilt because its UTEX format depends on the market.
                market = SymbolUtils.GetMarket(value);
                UpdatePriceFormatter();
                // Size settings depend on the market only in market-driven mode, so otherwise a
                // ticker change leaves them untouched.
                if (marketDriven) {
                    UpdateSizeFormatter();
                }
            }
        }
        
        public SizeUnits SizeUnits {
            get { return sizeUnits; }
            set {
                // This throws in market-driven mode even when the value would not change.
                if (marketDriven) {
                    throw new InvalidOperationException("Property should not be set because it's controlled automatically according to the ticker's market");
                }
                if (sizeUnits == value)  return;
                sizeUnits = value;
                UpdateSizeFormatter();
            }
        }

        public bool ShowFractionalLots {
            get { return showFractionalLots; }
            set {
                if (marketDriven) {
                    throw new InvalidOperationException("Property should not be set because it's controlled automatically according to the ticker's market");
                }
                if (showFractionalLots == value)  return;
                showFractionalLots = value;
                UpdateSizeFormatter();
            }
        }

        public bool ShowLotPrice {
            get { return showLotPrice; }
            set {
                if (marketDriven) {
                    throw new InvalidOperationException("Property should not be set because it's controlled automatically according to the ticker's market");
                }
                if (showLotPrice == value)  return;
                showLotPrice = value;
                UpdatePriceFormatter();
            }
        }
        
        public void UpdateBy(Level1Quote level1Quote) {
            int newPriceIncrementDecimals = level1Quote.GetDecimals();
            bool priceChanged = priceIncrementDecimals != newPriceIncrementDecimals;
            // Equals is used so that a NaN lot size compares equal to itself and does not force a
            // rebuild on every quote.
            bool lotSizeChanged = !lotSize.Equals(level1Quote.LotSize);
            priceIncrementDecimals = newPriceIncrementDecimals;
            lotSize = level1Quote.LotSize;
            // The size settings depend only on lot size, while the price formatter depends on both
            // lot size and decimals.
            if (lotSizeChanged) {
                UpdateSizeFormatter();
            }
            if (priceChanged || lotSizeChanged) {
                UpdatePriceFormatter();
            }
        }

        public FormattableSize FormatSize(long? sizeInShares) => SizeFormatter.FormatSize(sizeInShares, sizeSettings);

        public FormattablePrice FormatPrice(double? priceOfShare) => priceFormatter.Format(priceOfShare);

        private void UpdateSizeFormatter() {
            // A market-driven formatter for a non-convertible market falls back to the option
            // fields, and those stay at their defaults (shares, no fractions, no lot price)
            // because their setters throw.
            if (marketDriven && MarketsUtils.IsLotSizeConvertable(market)) {
                sizeSettings = new SizeSettings(SizeUnits.Lots, lotSize, true);
            } else {
                // The lot size is passed even in share mode; SizeFormatter ignores it there.
                sizeSettings = new SizeSettings(SizeUnits, lotSize, ShowFractionalLots);
            }
            RaiseRedrawSizesAndVolumesRequired();
        }
        
        private void UpdatePriceFormatter() {
            if (marketDriven && MarketsUtils.IsLotSizeConvertable(market)) {
                priceFormatter = new PriceFormatter(priceIncrementDecimals, true, lotSize, market);
            } else {
                priceFormatter = new PriceFormatter(priceIncrementDecimals, ShowLotPrice, lotSize, market);
            }
            RaiseRedrawPricesRequired();
        }
    }
}
