/*
 * Relays market data for the currently linked ticker to subscribers of three events. Live prints,
 * bid/ask quotes and level 1 quotes arrive from the link data service and are raised again with
 * this object as sender. Live prints first pass an optional minimum-size filter. Construction
 * subscribes to the service and fetches print history, which is replayed as separate print events,
 * and a ticker change triggers a fresh history request. Dispose removes the same handlers the
 * constructor added.
 */
#region using

using System;
using System.Diagnostics.CodeAnalysis;
using Castle.Core;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

#endregion

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
	[Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
	public abstract class TimeSalesControlModel : AutoNotifyBaseClass, IDisposable
	{
		private readonly ILinkDataService dataService;

		protected TimeSalesControlModel(ILinkDataService dataService)
		{
			// Assigned before Subscribe, which reads Ticker through this service.
			this.dataService = dataService;
			Subscribe();
		}

		public static TimeSalesControlModel Create(ILinkDataService dataService)
		{
			// The class is abstract, so instances come only from this proxy creator.
			return AutoNotifyPropertyRealChangedProxyCreator.Instance.Create<TimeSalesControlModel>(dataService);
		}

		public virtual void Dispose()
		{
			Unsubscribe();
		}

		public event EventHandler<Level1QuoteEventArgs> NewLevel1Quote;
		public event EventHandler<BidAskQuoteEventArgs> NewBidAskQuote;
		public event EventHandler<MarketPrintEventArgs> NewMarketPrint;

		public long SizeFilter { get; set; }

		public bool UseFilter { get; set; }

		/// <summary>
		/// Read from the service on every access, so it follows link changes without being stored.
		/// </summary>
		public string Ticker => dataService.LinkInfo.Ticker;

		private void OnDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
		{
			// A link change that keeps the same ticker neither refetches history nor announces a
			// Ticker change.
			if (!args.TickerChanged)
				return;

			dataService.RequestHistory(OnDataServiceHistoryResponse);

			RaisePropertyChanged(Property.NameOf(() => Ticker));
		}

		private void Subscribe()
		{
			dataService.LinkChanged += OnDataServiceLinkChanged;
			dataService.SubscribeMarketPrint(OnDataServiceMarketPrint);
			dataService.SubscribeBidAskQuote(OnDataServiceBidAskQuote);
			dataService.SubscribeLevel1Quote(OnDataServiceLevel1Quote);

			if (!string.IsNullOrEmpty(Ticker)) dataService.RequestHistory(OnDataServiceHistoryResponse);
		}

		private void Unsubscribe()
		{
			dataService.LinkChanged -= OnDataServiceLinkChanged;
			dataService.UnsubscribeMarketPrint(OnDataServiceMarketPrint);
			dataService.UnsubscribeBidAskQuote(OnDataServiceBidAskQuote);
			dataService.UnsubscribeLevel1Quote(OnDataServiceLevel1Quote);
		}

		private void OnDataServiceMarketPrint(object sender, MarketPrintEventArgs marketPrintArgs)
		{
			var print = marketPrintArgs.Print;

			// Drops prints smaller than the threshold: with SizeFilter 500, a 300-share print is
			// skipped and a 500-share print passes. History prints do not go through this check.
			if (UseFilter && SizeFilter > print.Size)
				return;

			RaiseNewMarketPrint(marketPrintArgs);
		}

		private void OnDataServiceBidAskQuote(object sender, BidAskQuoteEventArgs args)
		{
			RaiseNewBidAskQuote(args);
		}

		private void OnDataServiceHistoryResponse(object sender, PrintsHistoryResponseEventArgs args)
		{
			var response = args.Response;

			// Responses are matched by symbol, so history that arrives for a ticker already
			// replaced by a link change is discarded.
			if (response.Symbol != Ticker)
			{
				// ignore not our printsResponse
				return;
			}

			if (response.Prints != null)
			{
				foreach (var print in response.Prints)
				{
					RaiseNewMarketPrint(new MarketPrintEventArgs(print));
				}
			}
		}

		private void OnDataServiceLevel1Quote(object sender, Level1QuoteEventArgs args)
		{
			RaiseNewLevel1Quote(args);
		}

		protected virtual void RaiseNewLevel1Quote(Level1QuoteEventArgs e)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			EventHandler<Level1QuoteEventArgs> handler = NewLevel1Quote;
			if (handler != null) handler(this, e);
		}

		protected virtual void RaiseNewBidAskQuote(BidAskQuoteEventArgs e)
		{
			EventHandler<BidAskQuoteEventArgs> handler = NewBidAskQuote;
			if (handler != null) handler(this, e);
		}

		protected virtual void RaiseNewMarketPrint(MarketPrintEventArgs e)
		{
			EventHandler<MarketPrintEventArgs> handler = NewMarketPrint;
			if (handler != null) handler(this, e);
		}
	}
}
