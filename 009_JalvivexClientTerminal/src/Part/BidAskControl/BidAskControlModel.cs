/*
 * Keeps the latest bid and ask prices and, for each side, the direction of its most recent change.
 * Reset sets both prices to NaN and both directions to Unknown with a zero change.
 * UpdateBidAskQuote then stores a quote's prices and compares each one with the previous value to
 * set the category and change marker. The properties are virtual so the interceptor can reach
 * them, which is how change notifications get to listeners such as the view model.
 */
namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    using Jalvivex.ClientTerminal.Framework.AutoNotify;

    using System;

    using Jalvivex.ClientTerminal.Part.CommonRowControl;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;

    using Castle.Core;

    [Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
    public abstract class BidAskControlModel : AutoNotifyBaseClass
    {
        private double bid;
        private double ask;

        protected BidAskControlModel()
        {
            this.Reset();
        }

        public virtual double Bid
        {
            get { return bid; }

            protected set
            {
                bid = value;
            }
        }

        public virtual double Ask
        {
            get { return ask; }

            protected set
            {
                ask = value;
            }
        }

        public virtual ChangeValueCategory BidCategory { get; protected set; }

        public virtual ChangeValueCategory AskCategory { get; protected set; }

        public virtual ChangeValue AskChangeValue { get; protected set; }

        public virtual ChangeValue BidChangeValue { get; protected set; }

        public void Reset()
        {
            this.Bid = double.NaN;
            this.Ask = double.NaN;
            this.BidCategory = ChangeValueCategory.Unknown;
            this.AskCategory = ChangeValueCategory.Unknown;
            this.BidChangeValue = ChangeValue.ZeroChange;
            this.AskChangeValue = ChangeValue.ZeroChange;
        }

        public void UpdateBidAskQuote(BidAskQuote quote)
        {
            try
            {
                // The previous prices are captured before the properties are overwritten, because
                // the comparisons below need both.
                double contBid = this.bid;
                double contAsk = this.ask;

                this.Bid = quote.Bid.Price;
                this.Ask = quote.Ask.Price;

                // Any comparison with NaN is false, so the first quote after Reset falls into the
                // else branch: the change becomes ZeroChange and the category stays Unknown.
                // Example: a bid of 10.50 followed by 10.55 gives Increasing and PositiveChange.
                if (bid > contBid)
                {
                    BidCategory = ChangeValueCategory.Increasing;
                    BidChangeValue = ChangeValue.PositiveChange;
                }
                else if (bid < contBid)
                {
                    BidCategory = ChangeValueCategory.Decreasing;
                    BidChangeValue = ChangeValue.NegativeChange;
                }
                else
                {
                    // An unchanged price resets only the change marker; the category keeps the
                    // last direction.
                    BidChangeValue = ChangeValue.ZeroChange;
                }

                if (ask > contAsk)
                {
                    AskCategory = ChangeValueCategory.Increasing;
                    AskChangeValue = ChangeValue.PositiveChange;
                }
                else if (ask < contAsk)
                {
                    AskCategory = ChangeValueCategory.Decreasing;
                    AskChangeValue = ChangeValue.NegativeChange;
                }
                else
                {
                    AskChangeValue = ChangeValue.ZeroChange;
                }
            }
            catch (ObjectDisposedException) { } // Ignore Object Disposed exception
        }
    }
}
