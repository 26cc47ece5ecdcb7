/*
 * Keeps a level 1 quote subscription open for each symbol that some tracked trader state is using.
 * The base class reports states as they are created and removed. Each tracked state's order
 * activation, order deactivation and position change events then trigger a subscribe or
 * unsubscribe request for that symbol. The subscribed set records which tickers currently hold a
 * subscription, and whether a ticker is still in use is decided by asking every tracked state's
 * HasUsages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec
{
    public class StsDataSubscriber : SegmentTraderStateCreatedSubscriberBase<State.IClientTraderState>
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IDataService dataService;
        /// <summary>
        /// Guarded by locking the list itself; HasUsages reads a copy.
        /// </summary>
        private readonly IList<ISegmentTraderState> states = new List<ISegmentTraderState>();
        private readonly ISet<string> subscribed = new HashSet<string>();

        public StsDataSubscriber(
            IGenericTraderStateRegistry<State.IClientTraderState> segmentTraderStateReusableFactory,
            IDataService dataService) : base(segmentTraderStateReusableFactory)
        {
            this.dataService = dataService;
        }

        private bool HasUsages(string symbol)
        {
            List<ISegmentTraderState> st;
            // copy list for thread safety reasons (multiple iteration)
            lock (states)
            {
                // The copy lets each state's HasUsages run without the lock held, while states may
                // be added or removed.
                st = new List<ISegmentTraderState>(states);
            }

            return st.Any(state => state.HasUsages(symbol));
        }

        protected override void OnStsCreated(State.IClientTraderState sts)
        {
            lock (states)
            {
                states.Add(sts);
            }

            sts.OrderActivated += OnOrderActivated;
            sts.OrderDeactivated += OnOrderDeactivated;
            sts.PositionChanged += OnPositionChanged;
        }

        protected override void OnStsRemoving(State.IClientTraderState sts)
        {
            lock (states)
            {
                states.Remove(sts);
            }

            sts.OrderActivated -= OnOrderActivated;
            sts.OrderDeactivated -= OnOrderDeactivated;
            sts.PositionChanged -= OnPositionChanged;
        }

        private void OnPositionChanged(IReadonlyPosition position)
        {
            // A flat position only asks to unsubscribe; RequestUnsubscription keeps the quote
            // while any state still reports a usage of the symbol.
            if (position.Qnty == 0)
            {
                RequestUnsubscription(position.Symbol);
            }
            else
            {
                RequestSubscription(position.Symbol);
            }
        }

        private void OnOrderDeactivated(object sender, IReadonlyOrder order)
        {
            RequestUnsubscription(order.Symbol);
        }

        private void OnOrderActivated(object sender, IReadonlyOrder order)
        {
            RequestSubscription(order.Symbol);
        }

        private void RequestSubscription(string ticker)
        {
            // Skips tickers that are already subscribed and tickers that no state reports a usage
            // for.
            if (subscribed.Contains(ticker) || !HasUsages(ticker))
            {
                return;
            }

            try
            {
                dataService.SubscribeLevel1Quote(ticker, OnLevel1Quote);
                // The ticker is recorded only after SubscribeLevel1Quote returns, so after a
                // DataSubscriptionError it stays unrecorded and the next activation or position
                // change tries again.
                subscribed.Add(ticker);
            }
            catch (DataSubscriptionError e)
            {
                logger.Warn(e);
            }
        }

        private void RequestUnsubscription(string ticker)
        {
            // For example, if two states hold orders on the same ticker, deactivating one leaves
            // HasUsages true, so the subscription stays until the last usage ends.
            if (!subscribed.Contains(ticker) || HasUsages(ticker))
            {
                return;
            }

            dataService.UnsubscribeLevel1Quote(ticker, OnLevel1Quote);
            subscribed.Remove(ticker);
        }

        private void OnLevel1Quote(object sender, Level1QuoteEventArgs args)
        {
        }
    }
}
