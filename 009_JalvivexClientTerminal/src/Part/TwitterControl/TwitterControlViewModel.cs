/*
 * Maintains a per-ticker list of tweets. Setting a ticker goes through the background resolver,
 * which moves the news service's Twitter subscription to the ticker's upper-cased inner symbol and
 * replaces the row collection. Incoming tweet events become TweetRow proxies that the UI resolver
 * inserts at the top, while deletions only flag a row. A dispatcher timer, created after the first
 * ticker, periodically removes old flagged rows and re-raises CreationDate on every row. SetUp
 * must supply the news service before any ticker is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Listeners;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.TwitterControl
{
	public abstract class TwitterControlViewModel : AutoNotifyBaseClass, ITwitterControlViewModelUI, ITwitterControlViewModelBg, ITweetListener
	{

		private const int CollectionUpdateInterval = 30; // in seconds

		private const int DeletedTweetLifetime = 30; // in seconds

		private readonly ITwitterControlViewModelUI uiResolver;
		private readonly ITwitterControlViewModelBg backgroundResolver;
		private readonly IDisposable contextResolverHandle;

		/// <summary>
		/// Calls made through uiResolver and backgroundResolver run in the UI or background
		/// context. Collection changes go through uiResolver, not direct calls, to keep them in the
		/// UI context.
		/// </summary>
		protected TwitterControlViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
		{
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcherProvider: uiDispatcher, owner: this,
			                                                                     uiContextChecker: uiContextChecker, backgroundContextChecker: backgroundContextChecker,
			                                                                     uiResolver: out this.uiResolver, backgroundResolver: out this.backgroundResolver);
		}

		public static TwitterControlViewModel Create(IDispatcherProvider uiDispatcher)
		{
			return ContextCheckingProxyCreator.Instance.Create<TwitterControlViewModel, ITwitterControlViewModelUI, ITwitterControlViewModelBg>(uiDispatcher);
		}


		#region Property Binding
		private ObservableCollection<TweetRow> tweetRows;
		private INewsService newsService;

		public string Ticker
		{
			get
			{
				return ticker;
			}
		}

		public ObservableCollection<TweetRow> TweetRows
		{
			get
			{
				return tweetRows;
			}
		}

		#endregion


		#region Initialization

		public void SetUp(INewsService newsService)
		{
			if (newsService == null)
				throw new ArgumentNullException("newsService");

			// A second SetUp throws, so the service cannot be swapped while subscriptions exist on
			// the first one.
			if (this.newsService != null)
				throw new InvalidOperationException("You can set up " + GetType().Name + " only once");

			this.newsService = newsService;
		}
		#endregion

		public virtual void Dispose()
		{
			// innerSymbolUpcase is null until a ticker has been set, and UnsubscribeFrom treats
			// null as nothing to undo.
			UnsubscribeFrom(innerSymbolUpcase);
			// The timer exists only once a ticker was set; stopping it lets the dispatcher drop it.
			timeUpdateTimer?.Stop();
			contextResolverHandle.Dispose();
		}

		#region set ticker

		public void SetTicker(string newTicker)
		{
			backgroundResolver.SetTickerImpl(newTicker);
		}

		private string ticker;
		private string innerSymbolUpcase;

		public virtual void SetTickerImpl(string newTicker)
		{
			// Trim throws on a null ticker. Whitespace-only input trims to "" and is ignored, and
			// so is the current ticker, so re-entering it keeps the existing rows.
			newTicker = newTicker.Trim();

			if (newTicker == "" || newTicker == ticker)
				return;

			// Must use the previous symbol before the next line overwrites it.
			UnsubscribeFrom(innerSymbolUpcase);

			string innerSymbol;
			// When no inner symbol can be extracted, the key becomes string.Empty, not null, so
			// the next ticker change still unsubscribes it.
			innerSymbolUpcase = SymbolUtils.TryGetInnerSymbol(newTicker, out innerSymbol) ? innerSymbol.ToUpper() : string.Empty;

			ticker = newTicker;
			RaisePropertyChanged(() => Ticker);

			// The old collection is replaced rather than cleared, and the property change lets
			// bindings switch to the new one.
			tweetRows = new ObservableCollection<TweetRow>() { };
			RaisePropertyChanged(() => TweetRows);

			SubscribeOn(innerSymbolUpcase);

			// Routed through uiResolver because a DispatcherTimer ticks on the dispatcher of the
			// thread that creates it.
			uiResolver.StartCreationOffsetUpdating();
		}
		#endregion

		#region creationDate updating

		private DispatcherTimer timeUpdateTimer;
		
		public virtual void StartCreationOffsetUpdating()
		{
			// Only the first ticker creates the timer; later tickers reuse the running one.
			if (timeUpdateTimer == null)
			{
				timeUpdateTimer = new DispatcherTimer();
				timeUpdateTimer.Interval = TimeSpan.FromMilliseconds(CollectionUpdateInterval * 1000);
				// Each 30-second tick first removes expired deleted rows through uiResolver, then
				// re-raises CreationDate on every remaining row.
				timeUpdateTimer.Tick += (s, e) => { uiResolver.CleanupDeletedRows(); UpdateCreationTime(); };
				timeUpdateTimer.Start();
			}
		}

		private void UpdateCreationTime()
		{
			foreach (var row in tweetRows)
				row.RaisePropertyChanged("CreationDate");
		}

		#endregion

		#region Subscription

		private void SubscribeOn(string innerSymbolUpcase)
		{
			newsService.SubscribeToTwitter(innerSymbolUpcase, this);
		}

		private void UnsubscribeFrom(string innerSymbolUpcase)
		{
			// Covers the case where no ticker has been set yet, including Dispose before any
			// SetTicker.
			if (innerSymbolUpcase == null)
				return;

			newsService.UnsubscribeFromTwitter(innerSymbolUpcase, this);
		}

		#endregion

		#region ITweetListener

		public virtual void HandleTweetAdded(TweetAdded data)
		{
			var newNewsRow = AutoNotifyPropertyChangedProxyCreator.Instance.Create<TweetRow>();
			newNewsRow.Id = data.Id;
			newNewsRow.Text = data.Text;
			newNewsRow.UserName = data.UserName;
			// An empty login stays empty instead of a lone "@". An empty avatar gives null, since
			// new Uri would throw on an empty string.
			newNewsRow.UserLogin = data.UserLogin == string.Empty ? string.Empty : "@" + data.UserLogin;
			newNewsRow.UserAvatar = data.UserAvatar == string.Empty ? null : new Uri(data.UserAvatar);
			newNewsRow.CreationDate = data.CreationDate;

			// The row is built in the listener callback and inserted only through the UI context.
			uiResolver.AddTweetRow(newNewsRow);
		}

		public virtual void HandleTweetDeleted(TweetDeleted data)
		{
			uiResolver.DeleteTweetRowById(data.Id);
		}

		#endregion

		#region UI-thread methods

		public virtual void AddTweetRow(TweetRow row)
		{
			// Newest tweets go to index 0, so the list reads newest first.
			this.tweetRows.Insert(0, row);
		}

		public virtual void DeleteTweetRowById(string id)
		{
			// A delete for an id not in the current list is ignored. A match is only flagged here
			// and is removed later by CleanupDeletedRows.
			var row = tweetRows.FirstOrDefault( tr => tr.Id == id );
			
			if (row == null)
				return;

			row.Deleted = true;
		}

		public virtual void CleanupDeletedRows()
		{
			// Age is measured from CreationDate, not from the delete. Example: a tweet created 10
			// minutes ago and deleted now goes on the next tick, while one created 10 seconds ago
			// stays until it is over 30 seconds old. ToList copies the matches so rows can be
			// removed during the loop.
			var keepDate = DateTime.UtcNow - TimeSpan.FromSeconds(DeletedTweetLifetime);
			foreach (var row in tweetRows.Where(t => t.Deleted && t.CreationDate < keepDate).ToList())
			{
				tweetRows.Remove(row);
			}
		}

		#endregion //UI-thread methods

	}
}
