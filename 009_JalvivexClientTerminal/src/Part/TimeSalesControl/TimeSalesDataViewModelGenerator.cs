/*
 * Builds a display row for each market print or bid/ask quote and picks its highlight category. A
 * print is categorized by where it hit relative to the best bid and ask. It gets a new-low or
 * new-high variant when its Low falls below, or its High rises above, the previous print's value.
 * The previous print is kept between calls until Reset. Print rows get the print formatter and
 * bid/ask rows the bid/ask formatter passed to the constructor.
 */
using System;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
    /// <summary>
    /// Time and sales part has lot of highlighting and this class is responsible for
    /// creating data for it.
    /// </summary>
    public class TimeSalesDataViewModelGenerator
    {
        private readonly SizesPricesFormatter printFormatter;
        private readonly SizesPricesFormatter baqFormatter;
        /// <summary>
        /// The print from the last CreateForMarketPrint call; it is null at start and after Reset,
        /// which makes the next print ordinary.
        /// </summary>
        private MarketPrint lastPrint;

        public TimeSalesDataViewModelGenerator(SizesPricesFormatter printFormatter, SizesPricesFormatter baqFormatter)
        {
            this.printFormatter = printFormatter;
            this.baqFormatter = baqFormatter;
        }

        public void Reset()
        {
            lastPrint = null;
        }

        public TimeSalesRecordViewModel CreateForMarketPrint(MarketPrint print)
        {
            RecordCategory category;
            var price = print.Price;
            var vol = print.Size;
            var time = print.Time;
            var exchange = print.Exchange;
            var condition = print.Condition;

            // A new low is checked before a new high, so a print that sets both gets a new-low
            // category, and a Low or High of zero or less never counts. Example: previous Low
            // 10.00 and this print's Low 9.95 hit AtAsk gives PrintNewLowAtBestAsk; with Low
            // unchanged and High above the previous High, a PrintNewHigh category is chosen
            // instead.
            if (lastPrint == null) category = CategorizeOrdinaryPrint(print);
            else if ((print.Low > 0)&&(print.Low < lastPrint.Low))
            {
                switch (print.Hit)
                {
                    // An unknown hit side gets no new-low highlight, only Default; the new-high
                    // switch below does the same.
                    case HitType.Unknown:
                        category = RecordCategory.Default; break;
                    case HitType.AtBid:
                        category = RecordCategory.PrintNewLowAtBestBid; break;
                    case HitType.AtAsk:
                        category = RecordCategory.PrintNewLowAtBestAsk; break;
                    case HitType.AboveAsk:
                        category = RecordCategory.PrintNewLowAboveBestAsk; break;
                    case HitType.BelowBid:
                        category = RecordCategory.PrintNewLowBelowBestBid; break;
                    case HitType.Between:
                        category = RecordCategory.PrintNewLowInSpread; break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if ((print.High > 0)&&(print.High > lastPrint.High))
            {
                switch (print.Hit)
                {
                    case HitType.Unknown:
                        category = RecordCategory.Default; break;
                    case HitType.AtBid:
                        category = RecordCategory.PrintNewHighAtBestBid; break;
                    case HitType.AtAsk:
                        category = RecordCategory.PrintNewHighAtBestAsk; break;
                    case HitType.AboveAsk:
                        category = RecordCategory.PrintNewHighAboveBestAsk; break;
                    case HitType.BelowBid:
                        category = RecordCategory.PrintNewHighBelowBestBid; break;
                    case HitType.Between:
                        category = RecordCategory.PrintNewHighInSpread; break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else category = CategorizeOrdinaryPrint(print);

            // Stored after every print, ordinary or not, so each comparison is with the
            // immediately preceding print.
            lastPrint = print;
            return new TimeSalesRecordViewModel(printFormatter, category, price, vol, time, exchange, condition);
        }

        /// <summary>
        /// Uses the hit side alone; any HitType outside the six handled values throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static RecordCategory CategorizeOrdinaryPrint(MarketPrint print)
        {
            switch (print.Hit)
            {
                case HitType.Unknown:
                    return RecordCategory.Default;
                case HitType.AtBid:
                    return RecordCategory.PrintAtBestBid;
                case HitType.AtAsk:
                    return RecordCategory.PrintAtBestAsk;
                case HitType.AboveAsk:
                    return RecordCategory.PrintAboveBestAsk;
                case HitType.BelowBid:
                    return RecordCategory.PrintBelowBestBid;
                case HitType.Between:
                    return RecordCategory.PrintInSpread;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The category depends only on direction. The row carries the quote's bid and ask price,
        /// size and time, and is formatted with baqFormatter. An unhandled direction throws
        /// ArgumentOutOfRangeException naming direction.
        /// </summary>
        public TimeSalesRecordViewModel CreateForBidAsk(BidAskQuote quote, BidAskDirection direction)
        {
            RecordCategory category;
            switch (direction)
            {
                case BidAskDirection.FlatBidAsk:
                    category = RecordCategory.FlatBidAskRow;
                    break;
                case BidAskDirection.IncreasingBid:
                    category = RecordCategory.IncreasingBidRow;
                    break;
                case BidAskDirection.DecreasingBid:
                    category = RecordCategory.DecreasingBidRow;
                    break;
                case BidAskDirection.IncreasingAsk:
                    category = RecordCategory.IncreasingAskRow;
                    break;
                case BidAskDirection.DecreasingAsk:
                    category = RecordCategory.DecreasingAskRow;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction));
            }
            return new TimeSalesRecordViewModel(baqFormatter, category, quote.Bid.Price, quote.Bid.Size,
                quote.Bid.Time, quote.Ask.Price, quote.Ask.Size, quote.Ask.Time);
        }
    }
}
