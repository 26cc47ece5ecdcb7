/*
 * Loads the symbol universe from the data server and answers ticker lookups from it. When the
 * server logs in, an AllSymbolsRequest is sent for each market it reports, carrying the last hash
 * seen for that market. Replies to those requests and AllSymbolsSnapshot messages pushed over the
 * bus both go through HandleAllSymbols. That method merges the symbols into a copy-on-write global
 * set and a symbol lookup, stores the hash, and raises the change events. Start and Stop add and
 * remove the bus subscription for pushed snapshots.
 */
using Jalvivex.ClientApi.Auth;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Hacks;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.ClientApi.Data
{
    public class BasicSymbolsService : ServerLoggedInListener, ISymbolsService, ITickerInfoProvider, IMessageHandler<AllSymbolsSnapshot>
    {
        private readonly IBus bus;
        private readonly IResponseService responseService;
        /// <summary>
        /// Symbol to instrument lookup; for a symbol that arrives again, the last instrument
        /// received replaces the earlier one.
        /// </summary>
        private readonly ConcurrentDictionary<string, FinancialInstrument> tickerHash = new ConcurrentDictionary<string, FinancialInstrument>();
        /// <summary>
        /// Last hash received per market, sent back on the next request so the server can reply
        /// NoNewData.
        /// </summary>
        private readonly ConcurrentDictionary<MajorMarkets, int> allSymbolsHashes = new ConcurrentDictionary<MajorMarkets, int>();

        private readonly object globalTickerListSync = new object();
        /// <summary>
        /// Replaced, never changed in place, and swapped under globalTickerListSync.
        /// </summary>
        private HashSet<FinancialInstrument> globalTickerList = new HashSet<FinancialInstrument>();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public BasicSymbolsService(IBus bus, IServersMultiplexor serversMultiplexor, IResponseService responseService)
            : base(serversMultiplexor, "DataServer")
        {
            this.bus = bus;
            this.responseService = responseService;
        }

        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities)
        {
            RequestAllSymbols(CapabilitiesHelper.GetMarkets(capabilities));
        }

        private void RequestAllSymbols(IEnumerable<MajorMarkets> markets)
        {
            foreach (var market in markets)
            {
                // For a market never loaded, TryGetValue leaves hash at the int default of 0.
                allSymbolsHashes.TryGetValue(market, out var hash);

                var allSymbolsRequest = new AllSymbolsRequest
                                        {
                                            Market = market,
                                            CurrentHash = hash
                                        };

                logger.Debug("Requesting AllSymbols for {0} with hash {1}", allSymbolsRequest.Market, allSymbolsRequest.CurrentHash);
                // The reply is cast to AllSymbolsResponse and handled in the continuation, not on
                // the caller's thread; the handle is obtained before the request is sent.
                responseService.GetResponseHandle(allSymbolsRequest.RequestId).ContinueWith(t => Handle((AllSymbolsResponse)t.Result));
                bus.SendTo(allSymbolsRequest, "DataServer");
            }

        }

        public ISet<FinancialInstrument> GetGlobalTickerList()
        {
            // Returns the current set without copying it; after a later load swaps in a new set, a
            // caller's earlier reference still holds the old contents.
            return globalTickerList;
        }

        public FinancialInstrument FindTickerDescription(string ticker)
        {
            // Both a null ticker and an unknown ticker give null.
            if (ticker == null)
            {
                return null;
            }

            tickerHash.TryGetValue(ticker, out var symbol);
            return symbol;
        }

        public bool IsInnerSymbolKnown(string innerSymbol)
        {
            return true;
        }

#pragma warning disable 67
        public event EventHandler<MarketTickersChangedEventArgs> TickersChanged;
#pragma warning restore 67

        protected virtual void RaiseTickersChanged(MarketTickersChangedEventArgs e)
        {
            TickersChanged.Raise(this, e);
        }

#pragma warning disable 67
        public event EventHandler<TickerListChangedEventArgs> TickerListChanged;
#pragma warning restore 67

        private void RaiseTickerListChanged(TickerListChangedEventArgs e)
        {
            TickerListChanged.Raise(this, e);
        }

        public virtual void Start()
        {
            bus.Subscribe<AllSymbolsSnapshot>(this, ChannelNames.IsFromDataServer);
        }

        public void Stop()
        {
            bus.Unsubscribe<AllSymbolsSnapshot>(this, ChannelNames.IsFromDataServer);
        }

        protected void HandleAllSymbols(AllSymbols message, int hash)
        {
            // The merge runs before the events are raised, so handlers see the updated list and
            // lookup.
            AddSymbolsToGlobalList(message, hash);
            RaiseTickersChanged(new MarketTickersChangedEventArgs(message.Market));
            RaiseTickerListChanged(new TickerListChangedEventArgs(GetGlobalTickerList(), message.Market));
        }

        public void Handle(AllSymbolsSnapshot message, IDictionary<string, string[]> headers)
        {
            HandleAllSymbols(message.Snapshot, message.Hash);
        }

        public void Handle(AllSymbolsResponse message)
        {
            switch (message.ResultType)
            {
                // A success with a null snapshot changes nothing: the stored hash is kept and no
                // event is raised.
                case RequestResultType.Succeded:
                    if (message.Snapshot == null)
                    {
                        logger.Debug("Request {0} succeded, but snapshot is null", message.RequestId);
                        break;
                    }

                    HandleAllSymbols(message.Snapshot, message.Hash);
                    break;
                case RequestResultType.Failed:
                    logger.Warn("Request {0} failed: {1}", message.RequestId, message.ResultDescription);
                    break;
                case RequestResultType.NoNewData:
                    // The hash matched, so the cache stays as it is and no events are raised.
                    break;
                default:
                    // Any other result type throws inside the response continuation, not to the
                    // code that sent the request.
                    throw new NotSupportedException($"Got response of type {message.ResultType} with description {message.ResultDescription}");
            }
        }

        protected virtual void AddSymbolsToGlobalList(AllSymbols message, int hash)
        {
            // An early return here also keeps the old hash, so the next login requests this market
            // again with that hash.
            if (message.Symbols == null)
            {
                logger.Warn("Got empty symbols list.");
                return;
            }

            logger.Debug("Got AllSymbols with {0} symbols for {1} with hash {2}", message.Symbols.Count, message.Market, hash);

            lock (globalTickerListSync)
            {
                // The hash is stored under the same lock as the set swap, so the hash and the
                // contents are updated together.
                allSymbolsHashes[message.Market] = hash;
                // Copy-on-write: the new symbols are merged into a copy and the reference is
                // swapped, so readers outside the lock never see a set being modified. The first
                // load pre-sizes the set for GuaranteedTickerCount entries.
                var copyHashSet = globalTickerList.Count == 0 ? CapacityHelper.CreateHashSetHack<FinancialInstrument>(CapacityHelper.GuaranteedTickerCount) : globalTickerList.CloneHack();
                // Symbols are only ever added; a symbol missing from a later list stays in the
                // set. Duplicates are collapsed by FinancialInstrument equality.
                copyHashSet.UnionWith(message.Symbols);
                globalTickerList = copyHashSet;

                foreach (var fi in message.Symbols)
                {
                    tickerHash[fi.Symbol] = fi;
                }
            }
        }
    }
}
