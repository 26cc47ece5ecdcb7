/*
 * Holds one grid row of position figures, which the grid reads through the GridProperty attributes
 * on its properties. The class is abstract, so rows come from Create. Callers fill a row with
 * SetRealizedData from a position and SetUnrealizedData from the unrealized values, and Reset
 * clears the figures while the identity stays. The two quantity columns are not stored values but
 * sizes formatted by the formatter on every read, so they are announced again both when a quantity
 * changes and when the formatter asks for a redraw.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl.Model
{
    /// <summary>
    /// One account's position in one ticker: the realized part comes from the position (its
    /// executions), the unrealized part from the values the trader state computes on quotes.
    /// Instances come from Create so the interceptor notifies the virtual setters.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class PositionRow : AutoNotifyBaseClass
    {
        /// <summary>
        /// Formats both quantity columns on every read; the constructor subscribes to its redraw
        /// event.
        /// </summary>
        private readonly SizesPricesFormatter formatter;
        /// <summary>
        /// Backing fields for the two quantities, kept explicit so that their setters can also
        /// announce the formatted columns.
        /// </summary>
        private long qnty;
        private long totalQnty;

        /// <summary>
        /// Every instance runs this constructor, directly or through the longer one, so each row is
        /// subscribed to its formatter's redraw event; a null formatter fails at the subscription.
        /// </summary>
        protected PositionRow(SizesPricesFormatter formatter)
        {
            this.formatter = formatter;
            formatter.RedrawSizesAndVolumesRequired += OnFormatterRedrawSizesAndVolumesRequired;
        }

        /// <summary>
        /// Runs after the chained constructor has hooked the formatter; Account, CompanyName,
        /// ExecutionServer and NativeAccountId have protected setters, so only this constructor or
        /// a subclass sets them.
        /// </summary>
        protected PositionRow(string ticker, string account, string companyName, Guid segmentId, SizesPricesFormatter formatter,
            string executionServer, string nativeAccountId, MajorMarkets market)
            : this(formatter)
        {
            Ticker = ticker;
            Account = account;
            CompanyName = companyName;
            SegmentId = segmentId;
            ExecutionServer = executionServer;
            NativeAccountId = nativeAccountId;
            Market = market;
        }

        /// <summary>
        /// The proxy creator builds the instance and hands the formatter to the matching protected
        /// constructor.
        /// </summary>
        public static PositionRow Create(SizesPricesFormatter formatter)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<PositionRow>(formatter);
        }

        /// <summary>
        /// Same as the other Create, with the arguments passed in the same order to the identity
        /// constructor.
        /// </summary>
        public static PositionRow Create(string ticker, string account, string companyName, Guid segmentId, SizesPricesFormatter formatter,
            string executionServer, string nativeAccountId, MajorMarkets market)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<PositionRow>(ticker, account, companyName, segmentId, formatter,
                executionServer, nativeAccountId, market);
        }

        public virtual string Ticker { get; set; }
        public virtual string Account { get; protected set; }
        public virtual string CompanyName { get; protected set; }
        public virtual Guid SegmentId { get; set; }
        public virtual MajorMarkets Market { get; set; }
        public virtual string ExecutionServer { get; protected set; }
        public virtual string NativeAccountId { get; protected set; }
        public virtual PositionSide PosSide { get; protected set; }
        /// <summary>
        /// Worked out from Market on every read rather than stored.
        /// </summary>
        public Currencies Currency => Market.GetCurrency();

        public virtual long Qnty
        {
            get { return qnty; }
            protected set
            {
                qnty = value;
                // FormattableQnty has no setter of its own, so without this the grid would keep
                // showing the old formatted size after Qnty changes.
                RaisePropertyChanged("FormattableQnty");
            }
        }

        public virtual long TotalQnty
        {
            get { return totalQnty; }
            protected set
            {
                totalQnty = value;
                // Same reason as in Qnty, for the total quantity column.
                RaisePropertyChanged("FormattableTotalQnty");
            }
        }

        /// <summary>
        /// Visible by default and ordered first; the formatter turns the raw count into a
        /// FormattableSize on every read.
        /// </summary>
        [GridProperty(Id = 1, Header = "T(Qty)", FontWeightString = "Bold", IsVisible = true, Order = 0, ValueConverter = typeof(FormattableSizeToStringConverter), HighlightConverter = typeof(CommonRowFormattableSizeHighlightConverter))]
        public FormattableSize FormattableQnty => formatter.FormatSize(Qnty);

        /// <summary>
        /// Visible by default and second; the columns after it start hidden with Order 100.
        /// </summary>
        [GridProperty(Id = 2, Header = "T(Unreal)", FontWeightString = "Bold", IsVisible = true, Order = 1, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2", HighlightConverter = typeof(CommonRowDoublesFormatter))]
        public virtual double Unreal { get; protected set; }

        [GridProperty(Id = 3, Header = "T(RealizedGross)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2", HighlightConverter = typeof(CommonRowDoublesFormatter))]
        public virtual double RealizedGross { get; protected set; }

        [GridProperty(Id = 4, Header = "T(Gross)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2", HighlightConverter = typeof(CommonRowDoublesFormatter))]
        public virtual double Gross { get; protected set; }

        [GridProperty(Id = 5, Header = "T(Fees)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2", HighlightConverter = typeof(CommonRowDoublesFormatter))]
        public virtual double Fees { get; protected set; }

        [GridProperty(Id = 6, Header = "T(Net)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2", HighlightConverter = typeof(CommonRowDoublesFormatter))]
        public virtual double Net { get; protected set; }

        [GridProperty(Id = 7, Header = "T(Best)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2")]
        public virtual double Best { get; protected set; }

        [GridProperty(Id = 8, Header = "T(LFT)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2")]
        public virtual double LossFromTop { get; protected set; }

        /// <summary>
        /// Hidden by default; formatted like FormattableQnty and announced again by the TotalQnty
        /// setter.
        /// </summary>
        [GridProperty(Id = 9, Header = "T(TotalQty)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(FormattableSizeToStringConverter))]
        public FormattableSize FormattableTotalQnty => formatter.FormatSize(TotalQnty);

        [GridProperty(Id = 10, Header = "T(UsedBuyingPower)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2")]
        public virtual double UsedBuyingPower { get; protected set; }

        [GridProperty(Id = 11, Header = "T(GrossInTicks)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "#.##########", HighlightConverter = typeof(CommonRowDoublesFormatter))]
        public virtual double GrossInTicks { get; protected set; }

        /// <summary>
        /// A quote for the row's ticker sets the lot size and price increment its figures are
        /// formatted with.
        /// </summary>
        public void Set(Level1Quote quote)
        {
            formatter.UpdateBy(quote);
        }

        /// <summary>
        /// Copies the realized part field by field through the virtual setters, so Qnty and
        /// TotalQnty also announce their formatted columns; a null position fails on the first
        /// read.
        /// </summary>
        public void SetRealizedData(IReadonlyPosition position)
        {
            PosSide = position.PositionSide;
            Qnty = position.Qnty;
            TotalQnty = position.TotalQty;
            RealizedGross = position.RealizedGross;
            Fees = position.Fees;
            UsedBuyingPower = position.UsedBuyingPower;
        }

        /// <summary>
        /// Values of an unsubscribed position are NaN and are shown as they are.
        /// </summary>
        public void SetUnrealizedData(PositionUnrealized unrealized)
        {
            // Gross and Net take the day figures, not only the unrealized part; GrossInTicks takes
            // the unrealized value in ticks.
            Unreal = unrealized.Unrealized;
            Gross = unrealized.GrossDayPnL;
            Net = unrealized.TotalNetDayPnL;
            GrossInTicks = unrealized.UnrealizedPnLinTicks;
            LossFromTop = unrealized.LossFromTop;
            Best = unrealized.Best;
        }

        /// <summary>
        /// Clears the figures and keeps the row's identity (ticker, account, segment).
        /// </summary>
        public void Reset()
        {
            // The chained assignments set each property to 0 through its own setter, so every
            // column is notified.
            PosSide = PositionSide.Flat;
            Qnty = TotalQnty = 0;
            RealizedGross = Fees = UsedBuyingPower = 0;
            Unreal = Gross = Net = GrossInTicks = LossFromTop = Best = 0;
        }

        /// <summary>
        /// The formatted text depends on the formatter's state as well as on the quantities, so
        /// both columns are read again even though Qnty and TotalQnty are unchanged.
        /// </summary>
        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged("FormattableQnty");
            RaisePropertyChanged("FormattableTotalQnty");
        }
    }
}
