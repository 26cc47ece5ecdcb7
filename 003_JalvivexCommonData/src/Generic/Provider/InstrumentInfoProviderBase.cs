/*
 * Keeps a lookup of financial instruments by symbol for answering ticker queries. A subclass
 * passes each new instrument list to HandleNewSymbols, which builds a complete new snapshot,
 * stores it in a volatile field and then raises TickersChanged for that market. Each query reads
 * the field once, so it sees either the old snapshot or the new one, never a half-built map. Every
 * call replaces the previous list entirely rather than merging with it.
 */
namespace Jalvivex.Common.Data.Generic.Provider
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using Jalvivex.Common.Transport.Tcp.Messages.Data;
	using Jalvivex.Common.Utils;
	using Jalvivex.Config.Enums;
	using NLog;

	#pragma warning disable 1591
	public abstract class InstrumentInfoProviderBase : ITickerInfoProvider
	{
		protected void HandleNewSymbols(MajorMarkets market, IEnumerable<FinancialInstrument> instruments)
		{
			// Materialized once so that logging and the map build enumerate the input only a
			// single time.
			var instrumentsList = instruments.ToList();
			Logger.Debug(
				"HandleNewSymbols: market: {}, first instrument: {}, count: {}",
				market,
				instrumentsList.FirstOrDefault(),
				instrumentsList.Count);

			// If two instruments share a symbol, or one has a null symbol, the dictionary
			// constructor throws; the old snapshot then stays in place and no event is raised.
			this.cache = new FinancialInstrumentData(
				new ConcurrentDictionary<string, FinancialInstrument>(
					instrumentsList
							.Select((FinancialInstrument instrument) => new KeyValuePair<string, FinancialInstrument>(instrument.Symbol, instrument))));
			RaiseTickersChanged(new MarketTickersChangedEventArgs(market));
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private volatile FinancialInstrumentData cache = new FinancialInstrumentData(new ConcurrentDictionary<string, FinancialInstrument>());

		/// <inheritdoc />
		public FinancialInstrument FindTickerDescription(string ticker)
		{
			FinancialInstrument instrument;
			// A null ticker makes TryGetValue throw, while an unknown ticker returns null.
			return this.cache.SymbolToInstrumentMap.TryGetValue(ticker, out instrument) ? instrument : null;
		}

		/// <inheritdoc />
		public bool IsInnerSymbolKnown(string innerSymbol)
		{
			// A linear search over the normalized symbol list of the current snapshot.
			return this.cache.InnerSymbols.Contains(innerSymbol);
		}

		/// <inheritdoc />
		public event EventHandler<MarketTickersChangedEventArgs> TickersChanged;

		/// <inheritdoc />
		protected virtual void RaiseTickersChanged(MarketTickersChangedEventArgs e)
		{
			EventUtil.Raise(this.TickersChanged, this, e);
		}

		private class FinancialInstrumentData
		{
			public readonly IReadOnlyDictionary<string, FinancialInstrument> SymbolToInstrumentMap;
			public readonly IReadOnlyList<string> InnerSymbols;

			public FinancialInstrumentData(ConcurrentDictionary<string, FinancialInstrument> symbolToInstrumentMap)
			{
				this.SymbolToInstrumentMap = symbolToInstrumentMap;
				// Normalized once per snapshot, so IsInnerSymbolKnown compares stored strings
				// without converting anything at query time.
				this.InnerSymbols = symbolToInstrumentMap.Keys.Select(SymbolUtils.LeaveOnlyTargetCurrencyWithoutPrefixes).ToList();
			}
		}
	}
	#pragma warning restore 1591
}
