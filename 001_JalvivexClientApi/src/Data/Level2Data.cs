/*
 * Holds one feed's Level2 book as a snapshot whose Quote rows are changed in place by update
 * messages. US markets patch bid or ask halves at given row indexes. UTEX markets keep price-keyed
 * bid and ask levels, merge updates into them and rewrite the rows in sorted order. GetSnapshot
 * hands out copies of the current state.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Collections;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data
{
    public class Level2Data
    {
        private readonly L2QuoteSnapShot snapshot;
        /// <summary>
        /// Price-keyed levels used only by the UTEX path; the US path never changes them after
        /// construction.
        /// </summary>
        private readonly IDictionary<double, PriceSizeTime> bidLines = new Dictionary<double, PriceSizeTime>();
        private readonly IDictionary<double, PriceSizeTime> askLines = new Dictionary<double, PriceSizeTime>();
        
        
        public Level2Data(L2QuoteSnapShot snapshot)
        {
            this.snapshot = snapshot;
            // Only non-empty halves are indexed, and a later row with the same price overwrites an
            // earlier one.
            foreach (var line in snapshot.Quote)
            {
                if (!IsEmpty(line.Bid))
                {
                    bidLines[line.Bid.Price] = line.Bid;
                }
                if (!IsEmpty(line.Ask))
                {
                    askLines[line.Ask.Price] = line.Ask;
                }
            }
        }

        public L2QuoteSnapShot GetSnapshot()
        {
            return snapshot.DeepCopy();
        }

        /// <summary>
        /// Updates are ignored when the snapshot has no Quote; a symbol mismatch or a market other
        /// than the four handled ones throws.
        /// </summary>
        public void UpdateSnapshot(L2QuoteUpdateCache message)
        {
            if (snapshot.Quote == null) return;
            if(snapshot.Symbol != message.Symbol)
            {
                throw new System.InvalidOperationException(string.Format("Snapshot and update symbols are mismatched ({0} VS {1})", snapshot.Symbol, message.Symbol));
            }
            switch (message.Market)
            {
                case MajorMarkets.USMARKET:
                case MajorMarkets.USMID:
                    HandleUsUpdate(message);
                    break;
                case MajorMarkets.UTEX:
                case MajorMarkets.UTEXUSDT:
                    HandleNonUsUpdate(message);
                    break;
                default:
                    throw new System.NotImplementedException(string.Format("Unknown market {0}", message.Market));
            }
        }

        /// <summary>
        /// Overwrites halves in place by row position; each Index must lie inside the Quote array,
        /// or the access throws IndexOutOfRangeException.
        /// </summary>
        private void HandleUsUpdate(L2QuoteUpdateCache message)
        {
            foreach (var updatePart in message.Updates)
            {
                if (updatePart.IsBid)
                {
                    snapshot.Quote[updatePart.Index].Bid = updatePart.HalfQuote;
                }
                else
                {
                    snapshot.Quote[updatePart.Index].Ask = updatePart.HalfQuote;
                }
            }
        }

        /// <summary>
        /// E.g. bids {10.0, 9.5} with updates bid 9.5 size 0 and bid 9.8 size 100: 9.5 is removed,
        /// 9.8 added, and three rows become bids 10.0, 9.8 and an empty PriceSizeTime.
        /// </summary>
        private void HandleNonUsUpdate(L2QuoteUpdateCache message)
        {
            bool hasBid = false;
            bool hasAsk = false;
            foreach (var updatePart in message.Updates)
            {
                hasBid |= updatePart.IsBid;
                hasAsk |= !updatePart.IsBid;
                var lineDictionary = updatePart.IsBid ? bidLines : askLines;
                // The half is written first and then removed if empty, so a zero-size or
                // zero-price half deletes that price level.
                lineDictionary[updatePart.HalfQuote.Price] = updatePart.HalfQuote;
                if (IsEmpty(updatePart.HalfQuote))
                {
                    lineDictionary.Remove(updatePart.HalfQuote.Price);
                }
            }
            List<PriceSizeTime> sortedBids;
            if (hasBid)
            {
                sortedBids = bidLines.Values.OrderByDescending(x => x.Price).ToList();
            }
            else
            {
                sortedBids = new List<PriceSizeTime>();
            }
            List<PriceSizeTime> sortedAsks;
            if (hasAsk)
            {
                sortedAsks = askLines.Values.OrderBy(x => x.Price).ToList();
            }
            else
            {
                sortedAsks = new List<PriceSizeTime>();
            }
            // Only as many levels as Quote has rows are shown; surplus levels stay in the
            // dictionaries, and a side with no update part keeps its rows unchanged.
            for (int index = 0; index < snapshot.Quote.Length; index++)
            {
                var l2QuoteLine = snapshot.Quote[index];
                if (hasBid)
                {
                    l2QuoteLine.Bid = index < sortedBids.Count ? sortedBids[index] : new PriceSizeTime();
                }
                if (hasAsk)
                {
                    l2QuoteLine.Ask = index < sortedAsks.Count ? sortedAsks[index] : new PriceSizeTime();
                }
            }
        }

        private bool IsEmpty(PriceSizeTime halfQuote)
        {
            // Null, zero size or zero price all count as no level.
            return halfQuote == null || halfQuote.Size == 0 || halfQuote.Price == 0;
        }
    }
}
