/*
 * Holds the chart order-entry state for one linked instrument: quotes, selected price and
 * quantity, lot settings and the current position. Instances are built through Create so the
 * auto-notify proxy can raise change notifications for the virtual properties. Reset restores
 * defaults, Update copies a position in, and AskBidCalculate fills BuyPrice and SellPrice from the
 * trader state.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    using System;

    using Castle.Core;
    
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.ClientApi.Exec.State;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.ClientTerminal.Framework.Formatting;
    using Jalvivex.ClientTerminal.Framework.Linkage.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Utils;
    using Jalvivex.Risks;

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class ChartOrderEntryModel : AutoNotifyBaseClass
    {
        private readonly ITradingModeIdentity tradingModeIdentity;

        /// <summary>
        /// Protected so callers go through Create and get the intercepted proxy; LinkInfo starts as
        /// LinkInfo.Empty so Ticker and SegmentId never read a null link.
        /// </summary>
        protected ChartOrderEntryModel(ITradingModeIdentity tradingModeIdentity)
        {
            this.tradingModeIdentity = tradingModeIdentity;
            LinkInfo = LinkInfo.Empty;
        }

        public static ChartOrderEntryModel Create(ITradingModeIdentity tradingModeIdentity)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ChartOrderEntryModel>(tradingModeIdentity);
        }

        public virtual LinkInfo LinkInfo { get; set; }

        /// <summary>
        /// Computed on every read from the current link and trading mode.
        /// </summary>
        public virtual Guid SegmentId
        {
            get { return LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode); }
        }

        public virtual string Ticker
        {
            get { return LinkInfo.Ticker; }
        }

        public virtual OrderType OrderType { get; set; }
        public virtual double AskPrice { get; set; }
        public virtual double BidPrice { get; set; }
        public virtual decimal SelectedQnty { get; set; }
        public virtual decimal Qnty { get; set; }
        public virtual bool IsLongPosition { get; protected set; }
        public virtual bool IsShortPosition { get; protected set; }
        public virtual SizeUnits CurrentSizeUnit { get; set; }
        public virtual double BuyPrice { get; set; }
        public virtual double SellPrice { get; set; }
        public virtual double SelectedPrice { get; set; }
        public virtual decimal PriceIncrement { get; set; }
        public virtual string PriceFormat { get; set; }
        public virtual decimal LotSize { get; set; }
        public virtual decimal LotIncrement { get; set; }
        public virtual string LotFormat { get; set; }
        public virtual double AveragePrice { get; protected set; }
        public virtual double Unrealized { get; set; }
        public virtual bool SyncSelectedPriceWithBid { get; set; }

        /// <summary>
        /// LotSize is set to 1, so until it is changed a lot-convertible position passes through
        /// Update unscaled.
        /// </summary>
        public void Reset()
        {
            AskPrice = 0;
            BidPrice = 0;
            BuyPrice = 0;
            SellPrice = 0;
            SelectedQnty = 1;
            LotSize = 1;
            LotIncrement = 1;
            Qnty = 0;
            IsLongPosition = false;
            IsShortPosition = false;
            SelectedPrice = 0;
            AveragePrice = 0;
            Unrealized = 0;
            SyncSelectedPriceWithBid = true;
        }

        // ReSharper disable -- PositionSide
        public void Update(IReadonlyPosition position)
        {
            // A null position leaves every field unchanged.
            if (position == null)
            {
                return;
            }

            // For lot-convertible markets, values are scaled to lots. For example, with LotSize
            // 100, an AvgPrice of 0.5 and a Qnty of 300 give an AveragePrice of 50 and a Qnty of
            // 3.
            if (MarketsUtils.IsLotSizeConvertable(position.Market))
            {
                AveragePrice = position.AvgPrice * (double) LotSize;
                Qnty         = position.Qnty / LotSize;
            }
            else
            {
                AveragePrice = position.AvgPrice;
                Qnty         = position.Qnty;
            }

            // Any side other than Long or Short leaves both flags false.
            IsLongPosition  = position.PositionSide == PositionSide.Long;
            IsShortPosition = position.PositionSide == PositionSide.Short;
        }
        // ReSharper enable

        public void AskBidCalculate(IClientTraderState state)
        {
            double buyPower, sellPower;

            // Both calls share one try block, and the assignments come after it. If either call
            // throws Level1QuoteUndefinedException, both BuyPrice and SellPrice keep their
            // previous values.
            try
            {
                // Each query uses a one-unit order for the current Ticker. The Buy result goes to
                // BuyPrice and the Sell result goes to SellPrice.
                buyPower = state.CalculateBuyingPower(new Order {DisplayQty = 1, Side = Side.Buy, Qty = 1, Symbol = Ticker});
                sellPower = state.CalculateBuyingPower(new Order {DisplayQty = 1, Side = Side.Sell, Qty = 1, Symbol = Ticker});
            }
            catch (Level1QuoteUndefinedException)
            {
                return;
            }

            BuyPrice = buyPower;
            SellPrice = sellPower;
        }
    }
}
