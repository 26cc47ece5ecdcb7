/*
 * Keeps the instrument list from ISymbolsService in memory and serves prefix searches on it. Each
 * instrument is indexed in two tries, by symbol and by name; every TickerListChanged set is diffed
 * against the current one, both tries are patched under _sync, and the differences are raised
 * through TickerListUpdated. Dispose detaches from the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Trie;

namespace Jalvivex.ClientTerminal.Framework.Tickers
{
    public class TickerListUpdatedEventArgs : EventArgs
    {
        private readonly ICollection<FinancialInstrument> added;

        private readonly ICollection<FinancialInstrument> removed;

        public TickerListUpdatedEventArgs(ICollection<FinancialInstrument> added,
                                          ICollection<FinancialInstrument> removed)
        {
            this.added = added;
            this.removed = removed;
        }

        /// <summary>
        ///   List of added tickers
        /// </summary>
        public ICollection<FinancialInstrument> Added
        {
            get { return added; }
        }

        /// <summary>
        ///   List of removed tickers
        /// </summary>
        public ICollection<FinancialInstrument> Removed
        {
            get { return removed; }
        }
    }

    public class TickerManager : ITickerManager, IDisposable
    {
        private readonly ISymbolsService _symbolsService;

        /// <summary>
        /// Keys are the trimmed, lower-cased symbol, so " ABC " is stored as "abc"; _itemsByNames
        /// keys names the same way and skips instruments with a null or empty name.
        /// </summary>
        private readonly ITrie<FinancialInstrument> _itemsBySymbols = new Trie<FinancialInstrument>();

        private readonly ITrie<FinancialInstrument> _itemsByNames = new Trie<FinancialInstrument>();

        private readonly object _sync = new object();

        /// <summary>
        /// Replaced by reference with each non-empty incoming set, so it is the very set object
        /// handed over by the service.
        /// </summary>
        private ISet<FinancialInstrument> _items;

        public TickerManager(ISymbolsService symbolsService)
        {
            _symbolsService = symbolsService;
            _items = symbolsService.GetGlobalTickerList();
            foreach (FinancialInstrument item in _items)
            {
                _itemsBySymbols.Add(item.Symbol.Trim().ToLower(), item);
                if (!string.IsNullOrEmpty(item.Name))
                {
                    _itemsByNames.Add(item.Name.Trim().ToLower(), item);
                }
            }
            symbolsService.TickerListChanged += OnDataServiceTickerListChanged;
        }

        public void Dispose()
        {
            _symbolsService.TickerListChanged -= OnDataServiceTickerListChanged;
        }

        private void OnDataServiceTickerListChanged(object sender, TickerListChangedEventArgs e)
        {
            UpdateTickerList(e.Tickers);
        }

        private void UpdateTickerList(ISet<FinancialInstrument> newItems)
        {
            // An empty incoming set is ignored, so a change event can never clear the list.
            if (newItems.Count == 0)
            {
                return;
            }

            List<FinancialInstrument> added;
            List<FinancialInstrument> removed;
            lock (_sync)
            {
                // For example, current {A, B} and new {B, C} give added [C] and removed [A], while
                // B stays indexed untouched.
                added = newItems.Where(i => !_items.Contains(i)).ToList();
                removed = _items.Where(i => !newItems.Contains(i)).ToList();
                _items = newItems;

                foreach (FinancialInstrument removedItem in removed)
                {
                    _itemsBySymbols.Remove(removedItem.Symbol.Trim().ToLower(), removedItem);
                    if (!string.IsNullOrEmpty(removedItem.Name))
                    {
                        _itemsByNames.Remove(removedItem.Name.Trim().ToLower(), removedItem);
                    }
                }

                foreach (FinancialInstrument addedItem in added)
                {
                    _itemsBySymbols.Add(addedItem.Symbol.Trim().ToLower(), addedItem);
                    if (!string.IsNullOrEmpty(addedItem.Name))
                    {
                        _itemsByNames.Add(addedItem.Name.Trim().ToLower(), addedItem);
                    }
                }
            }
            // Raised after the lock is released, and not at all when the old and new sets held the
            // same items.
            if (added.Count > 0 || removed.Count > 0)
            {
                EventUtil.Raise(TickerListUpdatedInternal, this, new TickerListUpdatedEventArgs(added, removed));
            }
        }

        public ICollection<FinancialInstrument> GetTickerList()
        {
            // Returned without the lock or a copy; the caller gets the current set object itself,
            // which later updates replace rather than modify.
            return _items;
        }

        public ICollection<FinancialInstrument> GetTickerList(string filter, int maxResults)
        {
            lock (_sync)
            {
                IEnumerable<FinancialInstrument> wholeMatch =
                    _itemsBySymbols.GetFromPrefix(filter).OrderBy(
                        instrument => Util.GetLevenshteinDistance(instrument.Symbol, filter)).Take(maxResults);

                // Name matches are capped the same way, merged with the symbol matches through
                // Union, which drops duplicates, and re-sorted by symbol distance, smallest first;
                // with maxResults 5, up to 10 distinct instruments are merged and the 5 closest
                // are kept.
                IEnumerable<FinancialInstrument> secondaryResult =
                    _itemsByNames.GetFromPrefix(filter).OrderBy(
                        instrument => Util.GetLevenshteinDistance(instrument.Name, filter)).Take(
                            maxResults).Union(wholeMatch).OrderBy(
                                i => Util.GetLevenshteinDistance(i.Symbol, filter)).Take(maxResults);
                // ToList runs the deferred query inside the lock, so the tries cannot change
                // during enumeration.
                return secondaryResult.ToList();
            }
        }

        public FinancialInstrument FindTicker(string newTicker)
        {
            return _symbolsService.FindTickerDescription(newTicker);
        }

        private event EventHandler<TickerListUpdatedEventArgs> TickerListUpdatedInternal;

        public event EventHandler<TickerListUpdatedEventArgs> TickerListUpdated
        {
            add
            {
                lock (_sync)
                {
                    // A new subscriber first gets the whole current list as added and nothing
                    // removed, called under the same lock that guards updates, so no change made
                    // after that snapshot is missed.
                    value(this, new TickerListUpdatedEventArgs(_items, new FinancialInstrument[] {}));
                    TickerListUpdatedInternal += value;
                }
            }
            remove { TickerListUpdatedInternal -= value; }
        }
    }
}
