/*
 * Display row for one execution. Identity fields are copied once from the Execution in the
 * constructor and never change, while executed quantity and price change only through UpdateBy. A
 * per-row formatter tied to the symbol turns quantity and price into formatted values. Quote
 * updates fed through Set can make the formatter request a redraw, which the row turns into change
 * notifications for the formatted properties. Rows are made through Create, which returns a proxy
 * built by AutoNotifyPropertyChangedProxyCreator.
 */
using System;
using System.Globalization;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class ExecutionRow : AutoNotifyBaseClass
    {
        /// <summary>
        /// Public name constants let callers match property-change events without string literals.
        /// </summary>
        public static readonly string ExeQntyProperty = Common.Utils.Property.NameOf<ExecutionRow, long>(r => r.ExeQnty);

        public static readonly string ExePriceProperty = Common.Utils.Property.NameOf<ExecutionRow, double>(r => r.ExePrice);

        /// <summary>
        /// Private names for the formatted properties, which are raised by hand because those
        /// properties have no setters.
        /// </summary>
        private static readonly string formattableExeQntyProperty =
            Common.Utils.Property.NameOf<ExecutionRow, FormattableSize>(r => r.FormattableExeQnty);

        private static readonly string formattableExePriceProperty =
            Common.Utils.Property.NameOf<ExecutionRow, FormattablePrice>(r => r.FormattableExePrice);

        /// <summary>
        /// One formatter per row, so each row keeps its own ticker and quote state.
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
        private readonly string exchangeFee;
        private readonly DateTime updateTime;
        /// <summary>
        /// Not set by the constructor: both stay 0 until the first UpdateBy.
        /// </summary>
        private long exeQnty;
        private double exePrice;
        private readonly Guid segmentId;
        private readonly Config.Enums.MajorMarkets market;

        /// <summary>
        /// Protected, so instances come through the proxy that Create builds.
        /// </summary>
        protected ExecutionRow(Execution execution, string executionServer, string nativeAccountId)
        {
            this.executionServer = executionServer;
            this.nativeAccountId = nativeAccountId;
            orderId = execution.Id;
            symbol = execution.Symbol;
            side = execution.Side;
            orderType = execution.OrderType;
            destination = execution.Destination;
            account = execution.TraderId;
            market = execution.Market;
            // The liquidity flag wins when present; otherwise the fee is printed in invariant
            // culture, and with neither the text is empty. Example: an empty flag and a fee of 0.5
            // give "0.5".
            exchangeFee = !string.IsNullOrEmpty(execution.LiquidityFlag)
                ? execution.LiquidityFlag
                : (execution.ExchangeFee?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);
            updateTime = execution.ExecutionTime;
            segmentId = execution.SegmentId;
            // The formatter gets the ticker before any quote arrives, and subscribing to its
            // events here means the formatted values refresh whenever it asks.
            formatter.Ticker = symbol;
            formatter.RedrawSizesAndVolumesRequired += OnFormatterRedrawSizesAndVolumesRequired;
            formatter.RedrawPricesRequired += OnFormatterRedrawPricesRequired;
        }

        public string OrderId
        {
            get { return orderId; }
        }

        public string Symbol
        {
            get { return symbol; }
        }

        public Side Side
        {
            get { return side; }
        }

        public OrderType OrderType
        {
            get { return orderType; }
        }

        public string Destination
        {
            get { return destination; }
        }

        public string Account
        {
            get { return account; }
        }

        public string ExchangeFee
        {
            get { return exchangeFee; }
        }

        public DateTime UpdateTime
        {
            get { return updateTime; }
        }

        public virtual long ExeQnty
        {
            get { return exeQnty; }
            // Changing the raw value also changes its formatted view, so that property's name is
            // raised here explicitly.
            protected set
            {
                exeQnty = value;
                RaisePropertyChanged(formattableExeQntyProperty);
            }
        }

        public virtual double ExePrice
        {
            get { return exePrice; }
            protected set
            {
                exePrice = value;
                RaisePropertyChanged(formattableExePriceProperty);
            }
        }

        /// <summary>
        /// Computed on every read from the current value and the formatter state; nothing is
        /// cached.
        /// </summary>
        public FormattableSize FormattableExeQnty
        {
            get { return formatter.FormatSize(ExeQnty); }
        }

        public FormattablePrice FormattableExePrice
        {
            get { return formatter.FormatPrice(ExePrice); }
        }

        public Guid SegmentId
        {
            get { return segmentId; }
        }

        public Config.Enums.MajorMarkets Market
        {
            get { return market; }
        }

        public static ExecutionRow Create(Execution execution, string executionServer, string nativeAccountId)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ExecutionRow>(execution, executionServer, nativeAccountId);
        }

        public string ExecutionServer
        {
            get { return executionServer; }
        }

        public string NativeAccountId
        {
            get { return nativeAccountId; }
        }

        /// <summary>
        /// Overwrites quantity and price with the execution's latest values; each setter raises the
        /// matching formatted property's change.
        /// </summary>
        public void UpdateBy(Execution execution)
        {
            ExeQnty = execution.ExecutedQty;
            ExePrice = execution.ExecutedPrice;
        }

        /// <summary>
        /// Only the formatter state changes here; any resulting redraw comes back through the
        /// formatter's events.
        /// </summary>
        public void Set(Level1Quote level1Quote)
        {
            formatter.UpdateBy(level1Quote);
        }

        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged(formattableExeQntyProperty);
        }

        private void OnFormatterRedrawPricesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged(formattableExePriceProperty);
        }
    }
}
