/*
 * Holds one order as a display row in the order table. Fields that identify the order are copied
 * once at construction. Quantities, prices, status, times, reject text and company name are
 * overwritten on each UpdateFrom call. Rows come from Create, which builds a change-notifying
 * proxy and then attaches the ticker info provider that UpdateFrom needs. Each raw quantity or
 * price has a Formattable twin that a per-row formatter computes on read. Setting a raw value, or
 * a Level1 quote passed to Set that makes the formatter ask for a redraw, raises notifications for
 * those twins so bound columns refresh.
 */
using System;
using System.Linq.Expressions;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class OrdersRow : AutoNotifyBaseClass
    {
        /// <summary>
        /// These property names are taken from lambdas rather than string literals, so renaming a
        /// property also changes its string; this group covers the raw values.
        /// </summary>
        public static string QntyProperty = Property.NameOf<OrdersRow, long>(r => r.Qnty);
        public static string DisplayQntyProperty = Property.NameOf<OrdersRow, long>(r => r.DisplayQnty);
        public static string ExeQntyProperty = Property.NameOf<OrdersRow, long>(r => r.ExeQnty);
        public static string PriceProperty = Property.NameOf<OrdersRow, double?>(r => r.Price);
        public static string StopPriceProperty = Property.NameOf<OrdersRow, double?>(r => r.StopPrice);
        public static string ExePriceProperty = Property.NameOf<OrdersRow, double>(r => r.ExePrice);

        /// <summary>
        /// Names of the formatted twins; the raw setters and the formatter's redraw handlers raise
        /// notifications under these names.
        /// </summary>
        private static readonly string formattableQntyProperty = Property.NameOf<OrdersRow, FormattableSize>(r => r.FormattableQnty);
        private static readonly string formattableDisplayQntyProperty = Property.NameOf<OrdersRow, FormattableSize>(r => r.FormattableDisplayQnty);
        private static readonly string formattableExeQntyProperty = Property.NameOf<OrdersRow, FormattableSize>(r => r.FormattableExeQnty);
        private static readonly string formattablePriceProperty = Property.NameOf<OrdersRow, FormattablePrice>(r => r.FormattablePrice);
        private static readonly string formattableStopPriceProperty = Property.NameOf<OrdersRow, FormattablePrice>(r => r.FormattableStopPrice);
        private static readonly string formattableExePriceProperty = Property.NameOf<OrdersRow, FormattablePrice>(r => r.FormattableExePrice);

        /// <summary>
        /// Each row has its own formatter, bound to this row's symbol in the constructor and fed
        /// quotes through Set.
        /// </summary>
        private readonly SizesPricesFormatter formatter = new SizesPricesFormatter(true);
        private readonly string executionServer;
        private readonly string nativeAccountId;
       
        private readonly string orderId;
        private readonly string symbol;
        private readonly Side side;
        private readonly OrderType orderType;
        private readonly string destination;
        private readonly string account;
       
        /// <summary>
        /// Not readonly because ApplyServices assigns it after construction; UpdateFrom reads it to
        /// fill CompanyName.
        /// </summary>
        private ITickerInfoProvider tickerInfoProvider;
        /// <summary>
        /// These values stay at their defaults (0 or null) until the first UpdateFrom, because
        /// neither the constructor nor Create calls it.
        /// </summary>
        private long qnty;
        private long displayQnty;
        private long exeQnty;
        private double? price;
        private double? stopPrice;
        private double exePrice;
        private readonly Guid segmentId;
        private readonly MajorMarkets market;

        /// <summary>
        /// Copies only the fields that identify the order, storing TraderId as Account, and hooks
        /// the formatter's two redraw events to this row.
        /// </summary>
        protected OrdersRow(Order orderUpdate, string executionServer, string nativeAccountId)
        {
            this.executionServer = executionServer;
            this.nativeAccountId = nativeAccountId;
           
            this.orderId = orderUpdate.Id;
            this.symbol = orderUpdate.Symbol;
            this.side = orderUpdate.Side;
            this.orderType = orderUpdate.OrderType;
            this.destination = orderUpdate.Destination;
            this.account = orderUpdate.TraderId;
            this.segmentId = orderUpdate.SegmentId;
            this.market = orderUpdate.Market;

            this.formatter.Ticker = this.symbol;
            this.formatter.RedrawSizesAndVolumesRequired += this.OnFormatterRedrawSizesAndVolumesRequired;
            this.formatter.RedrawPricesRequired += this.OnFormatterRedrawPricesRequired;
        }

        public static OrdersRow Create(
            IReadonlyOrder orderUpdate, 
            string executionServer, 
            string nativeAccountId,
            ITickerInfoProvider tickerInfoProvider)
        {
            // The proxy creator receives the constructor arguments and builds the intercepted
            // subclass. Because the class is abstract, it cannot be created with new, so rows come
            // only from this proxy.
            var ordersRow = AutoNotifyPropertyChangedProxyCreator.Instance.Create<OrdersRow>(orderUpdate, executionServer, nativeAccountId);
            // The provider is supplied after the proxy exists, not through the constructor
            // arguments, so it has to be set before the first UpdateFrom.
            ordersRow.ApplyServices(tickerInfoProvider);
            return ordersRow;
        }

        private void ApplyServices(ITickerInfoProvider tickerInfoProvider)
        {
            this.tickerInfoProvider = tickerInfoProvider;
        }

        public string OrderId => this.orderId;

        public string Symbol => this.symbol;

        public Side Side => this.side;

        public OrderType OrderType => this.orderType;

        public string Destination => this.destination;

        public string Account => this.account;

        public Guid SegmentId => this.segmentId;

        /// <summary>
        /// Virtual so the proxy can intercept it. The setter itself only announces the formatted
        /// twin, here FormattableQnty, and the other raw properties below follow the same pattern.
        /// </summary>
        public virtual long Qnty
        {
            get { return this.qnty; }
            protected set
            {
                this.qnty = value;
                RaisePropertyChanged(formattableQntyProperty);
            }
        }

        public virtual long DisplayQnty
        {
            get { return this.displayQnty; }
            protected set
            {
                this.displayQnty = value;
                RaisePropertyChanged(formattableDisplayQntyProperty);
            }
        }

        public virtual long ExeQnty
        {
            get { return this.exeQnty; }
            protected set
            {
                this.exeQnty = value;
                RaisePropertyChanged(formattableExeQntyProperty);
            }
        }

        public virtual double? Price
        {
            get { return this.price; }
            protected set
            {
                this.price = value;
                RaisePropertyChanged(formattablePriceProperty);
            }
        }

        public virtual double? StopPrice
        {
            get { return this.stopPrice; }
            protected set
            {
                this.stopPrice = value;
                RaisePropertyChanged(formattableStopPriceProperty);
            }
        }

        public virtual double ExePrice
        {
            get { return this.exePrice; }
            protected set
            {
                this.exePrice = value;
                RaisePropertyChanged(formattableExePriceProperty);
            }
        }

        /// <summary>
        /// These virtual auto-properties have no formatted twin, and this class raises no
        /// notification for them itself; only the proxy can intercept their setters.
        /// </summary>
        public virtual OrderStatus Status { get; protected set; }

        public virtual DateTime UpdateTime { get; protected set; }

        public virtual DateTime OrderTime { get; protected set; }

        public virtual string RejectMessage { get; protected set; }

        public virtual string CompanyName { get; protected set; }

        /// <summary>
        /// Computed on every read from the current raw value and the formatter's current state;
        /// nothing is cached in the row.
        /// </summary>
        public FormattableSize FormattableQnty => this.formatter.FormatSize(this.Qnty);

        public FormattableSize FormattableDisplayQnty => this.formatter.FormatSize(this.DisplayQnty);

        public FormattableSize FormattableExeQnty => this.formatter.FormatSize(this.ExeQnty);

        public FormattablePrice FormattablePrice => this.formatter.FormatPrice(this.Price);

        public FormattablePrice FormattableStopPrice => this.formatter.FormatPrice(this.StopPrice);

        public FormattablePrice FormattableExePrice => this.formatter.FormatPrice(this.ExePrice);

        public MajorMarkets Market => this.market;

        public string ExecutionServer => this.executionServer;

        public string NativeAccountId => this.nativeAccountId;

        /// <summary>
        /// Assignments run one at a time and each setter notifies immediately, so a listener can
        /// see Qnty already updated while Status still holds the old value.
        /// </summary>
        public void UpdateFrom(IReadonlyOrder order)
        {
            this.Qnty = order.Qty;
            // Price is kept only when IsLimit() is true, and StopPrice only when IsStop() is true.
            // Otherwise each becomes null, even if the order carries a number in Price or
            // TriggerPrice.
            this.Price = order.IsLimit() ? new double?(order.Price) : null;
            this.StopPrice = order.IsStop() ? new double?(order.TriggerPrice) : null;
            this.Status = order.Status;
            this.ExePrice = order.ExecPrice;
            this.ExeQnty = order.ExecutedQty;
            this.DisplayQnty = order.DisplayQty;
            this.UpdateTime = order.UpdateTime;
            this.OrderTime = order.PlaceTime;
            this.RejectMessage = order.RejectMessage.ToLocalized();
            // Looked up again on every update; CompanyName becomes null when the provider returns
            // no description for the symbol.
            this.CompanyName = this.tickerInfoProvider.FindTickerDescription(order.Symbol)?.Name;
        }

        /// <summary>
        /// The quote only changes the formatter's state; any refresh reaches bindings through the
        /// redraw events handled below.
        /// </summary>
        public void Set(Level1Quote level1Quote)
        {
            this.formatter.UpdateBy(level1Quote);
        }

        /// <summary>
        /// All three size twins are announced again because their text depends on formatter state,
        /// not only on the raw fields.
        /// </summary>
        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs args)
        {
            this.RaisePropertyChanged(formattableQntyProperty);
            this.RaisePropertyChanged(formattableDisplayQntyProperty);
            this.RaisePropertyChanged(formattableExeQntyProperty);
        }

        /// <summary>
        /// Same as the size handler but for the three price twins, which are raised together
        /// regardless of which price the quote affects.
        /// </summary>
        private void OnFormatterRedrawPricesRequired(object sender, EventArgs args)
        {
            this.RaisePropertyChanged(formattablePriceProperty);
            this.RaisePropertyChanged(formattableStopPriceProperty);
            this.RaisePropertyChanged(formattableExePriceProperty);
        }
    }
}
