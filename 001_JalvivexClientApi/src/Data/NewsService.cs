/*
 * Keeps per-ticker tweet listeners, replays recent tweets to each new listener, and keeps the data
 * server's Twitter subscriptions in step with which tickers have listeners. Start and Stop attach
 * and detach the bus handlers for tweet-added and tweet-deleted messages. Each incoming tweet is
 * stored in a recent-tweets store, repeats are dropped, and the rest fan out to the listeners of
 * the tweet's symbols. The set of subscribed tickers is guarded by a lock and is re-sent to the
 * server after each login, so subscriptions survive a reconnection.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data.Listeners;
using Jalvivex.Common.Data.Twitter;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientApi.Data
{
    public class NewsService : ServerLoggedInListener,
                             IMessageHandler<TweetAdded>, IMessageHandler<TweetDeleted>,
                             INewsService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IBus bus;

        /// <summary>
        /// Built with RecentTweetsCount. Its contents are replayed to each new subscriber and are
        /// used to detect repeated tweets.
        /// </summary>
        private readonly RecentTweetsStorage tweetsStorage = new RecentTweetsStorage(RecentTweetsCount);

        private readonly ObjectToObjectListDictionary<string, ITweetListener> tickerToTweetListeners =
                                                    new ObjectToObjectListDictionary<string, ITweetListener>();
        /// <summary>
        /// Tickers for which a subscribe request has been sent to the server; every access is made
        /// under a lock on this set.
        /// </summary>
        private readonly ISet<string> subscribedTwitterTickers = new HashSet<string>();
        public const int RecentTweetsCount = 250;

        public NewsService(IBus bus, IServersMultiplexor serversMultiplexor)
            : base(serversMultiplexor, ChannelNames.DataServerChannel)
        {
            this.bus = bus;
        }

        public void Start()
        {
            bus.Subscribe<TweetAdded>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<TweetDeleted>(this, ChannelNames.IsFromDataServer);
        }


        public void Stop()
        {
            bus.Unsubscribe<TweetAdded>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<TweetDeleted>(this, ChannelNames.IsFromDataServer);
        }

        #region ServerLoggedInListener overrides

        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities)
        {
            // server sends setup messages as soon as it accepts the connection
            // so client should try to login and subscribe after connection is established.
            ResubscribeOnTwitterServer();
        }
        #endregion

        #region INewsService implementation
        public void SubscribeToTwitter(string ticker, ITweetListener listener)
        {
            if (ticker == null)
            {
                throw new ArgumentNullException("ticker", "Cannot subscribe empty ticker");
            }

            // Add reports whether this is the ticker's first listener, and only then is a server
            // subscription requested.
            bool firstListener = tickerToTweetListeners.Add(ticker, listener);
            ITweetListener[] listeners = tickerToTweetListeners.GetValues(ticker);
            int count = listeners?.Length ?? 0;
            logger.Debug("SubscribeTwitter. firstListener={0} count={1}, symbol={2}",firstListener,count,ticker);
            // The stored recent tweets for the ticker are replayed only to the new listener, not
            // to the existing ones.
            foreach (TweetAdded tweet in tweetsStorage.GetRecentTweets(ticker))
            {
                listener.HandleTweetAdded(tweet);
            }

            if (firstListener)
            {
                SubscribeOnTwitterServer(ticker);
            }
        }

        public void UnsubscribeFromTwitter(string ticker, ITweetListener listener)
        {
            if (ticker == null)
            {
                throw new ArgumentNullException("ticker", "Cannot unsubscribe empty ticker");
            }
            // Remove's result, named lastListener, decides whether the server subscription is
            // dropped.
            bool lastListener = tickerToTweetListeners.Remove(ticker, listener);
            ITweetListener[] listeners = tickerToTweetListeners.GetValues(ticker);
            int count = listeners?.Length ?? 0;
            logger.Debug("UnsubscribeTwitter. LastListener={0} count={1}, symbol={2}", lastListener, count, ticker);
            if (lastListener)
            {
                UnsubscribeOnTwitterServers(ticker);
            }
        }

        private void SendTwitterSubscriptionRequest(string ticker, bool subscribe)
        {
            TwitterSubscriptionRequest tweetSub = new TwitterSubscriptionRequest{
                Symbol = ticker, Subscribe = subscribe
            };
            bus.SendTo(tweetSub, ChannelNames.DataServerChannel);
            logger.Debug("TwitterSubscriptionRequest {0} send to DataServer.", tweetSub);

        }

        private void SubscribeOnTwitterServer(string ticker)
        {
            lock (subscribedTwitterTickers)
            {
                // A ticker already in the set gets no second request, so repeated first-listener
                // events do not duplicate server subscriptions.
                if (subscribedTwitterTickers.Contains(ticker))
                {
                    logger.Debug("Twitter subscription for Ticker={0} already exists", ticker);
                    return;
                }
                // The ticker is recorded inside the lock, but the request is sent after the lock
                // is released, so the bus call never holds it.
                subscribedTwitterTickers.Add(ticker);
            }
            SendTwitterSubscriptionRequest(ticker, true);
        }

        private void ResubscribeOnTwitterServer()
        {
            ISet<string> tickers;
            lock (subscribedTwitterTickers)
            {
                // Copying the set under the lock lets the requests be sent without holding it
                // while other threads subscribe or unsubscribe.
                tickers = new HashSet<string>(subscribedTwitterTickers);
            }
            foreach (string ticker in tickers)
            {
                SendTwitterSubscriptionRequest(ticker, true);
            }
        }

        private void UnsubscribeOnTwitterServers(string ticker)
        {
            lock (subscribedTwitterTickers)
            {
                if (!subscribedTwitterTickers.Contains(ticker))
                {
                    logger.Debug("Twitter subscription for Ticker={0} does not exist", ticker);
                    return;
                }
                // A listener added between the removal and this check keeps the ticker wanted, so
                // the server subscription stays.
                if (tickerToTweetListeners.HasKey(ticker))
                {
                    logger.Debug("Twitter unsubscribe for symbol={0} stopped. Reason: \"still required\"", ticker);
                    return;
                }
                subscribedTwitterTickers.Remove(ticker);
            }
            SendTwitterSubscriptionRequest(ticker, false);
        }
        #endregion

        #region IServerMessageHandler implementation

        public void Handle(TweetAdded message, IDictionary<string, string[]> headers)
        {
            if (!tweetsStorage.AddTweet(message))
            {
                // repeated tweet - do not notify listener
                return;
            }
            // Listeners of every symbol the tweet names are gathered, so a tweet that names
            // several tickers reaches the listeners of each.
            string[] symbols = message.Symbols;
            ICollection<ITweetListener> listeners = tickerToTweetListeners.GetMultipleValues(symbols);
            if (listeners != null)
            {
                foreach (ITweetListener listener in listeners)
                {
                    listener.HandleTweetAdded(message);
                }
            }
        }

        public void Handle(TweetDeleted message, IDictionary<string, string[]> headers)
        {
            // A deletion is sent to the listeners of every ticker, not only those of the tweet's
            // symbols.
            tweetsStorage.DeleteTweet(message.Id);
            ICollection<string> keys = tickerToTweetListeners.GetKeys();
            ICollection<ITweetListener> listeners = tickerToTweetListeners.GetMultipleValues(keys);
            if (listeners != null)
            {
                foreach (ITweetListener listener in listeners)
                {
                    listener.HandleTweetDeleted(message);
                }
            }
        }
        #endregion
    }
}
