/*
 * Sums position data from many sources into one bold totals row for a grid: two share counts and
 * nine money columns kept per currency. Callers run StartUpdate, then AddData once per
 * contribution, then EndUpdate. The counts raise change notices on each set, but the currency
 * dictionaries are changed in place and are only announced in EndUpdate. The two count columns are
 * shown through the shared formatter, and they are announced again whenever that formatter asks
 * for a redraw.
 */
using System;
using System.Collections.Generic;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl.Model
{
    /// <summary>
    /// Instances come from Create, which hands the formatter to the proxy creator, so that the
    /// class can stay abstract.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class TotalPositionRow : AutoNotifyBaseClass
    {
        /// <summary>
        /// Turns the raw counts into FormattableSize values on each read, and raises the redraw
        /// event that the constructor subscribes to.
        /// </summary>
        private readonly SizesPricesFormatter _formatter;

        /// <summary>
        /// These are backing fields, so the setters below can raise change for the formatted column
        /// names instead of the raw property names.
        /// </summary>
        private long _qnty;
        private long _totalQnty;

        protected TotalPositionRow(SizesPricesFormatter formatter)
        {
            _formatter = formatter;

            // The nine dictionaries are created once here, and StartUpdate clears them rather than
            // replacing them, so code holding these references sees each new set of totals.
            Unreal = new Dictionary<Currencies, double>();
            RealizedGross = new Dictionary<Currencies, double>();
            Gross = new Dictionary<Currencies, double>();
            Fees = new Dictionary<Currencies, double>();
            Net = new Dictionary<Currencies, double>();
            Best = new Dictionary<Currencies, double>();
            LossFromTop = new Dictionary<Currencies, double>();
            UsedBuyingPower = new Dictionary<Currencies, double>();
            GrossInTicks = new Dictionary<Currencies, double>();

            // When the formatter's size settings change, the counts are the same but their display
            // is not, so the two formatted columns must be announced again.
            formatter.RedrawSizesAndVolumesRequired += OnFormatterRedrawSizesAndVolumesRequired;
        }

        public static TotalPositionRow Create(SizesPricesFormatter formatter)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<TotalPositionRow>(formatter);
        }

        /// <summary>
        /// This value is worked out on every read from Qnty and has no field of its own; the Qnty
        /// setter raises change under this name.
        /// </summary>
        [GridProperty(Id = 1, Header = "T(Qty)", FontWeightString = "Bold", IsVisible = true, Order = 0, ValueConverter = typeof(FormattableSizeToStringConverter), HighlightConverter = typeof(CommonRowFormattableSizeHighlightConverter))]
        public FormattableSize FormattableQnty
        {
            get
            {
                return _formatter.FormatSize(Qnty);
            }
        }

        /// <summary>
        /// Only the quantity and this column are visible by default, at Order 0 and 1; every other
        /// column starts hidden at Order 100. All money columns use the "N2" format.
        /// </summary>
        [GridProperty(Id = 2, Header = "T(Unreal)", FontWeightString = "Bold", IsVisible = true, Order = 1,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2",
            HighlightConverter = typeof(CommonRowCurrencyDictionaryFormatter))]
        public virtual Dictionary<Currencies, double> Unreal
        {
            get; protected set;
        }

        [GridProperty(Id = 3, Header = "T(RealizedGross)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2",
            HighlightConverter = typeof(CommonRowCurrencyDictionaryFormatter))]
        public virtual Dictionary<Currencies, double> RealizedGross
        {
            get; protected set;
        }

        [GridProperty(Id = 4, Header = "T(Gross)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2",
            HighlightConverter = typeof(CommonRowCurrencyDictionaryFormatter))]
        public virtual Dictionary<Currencies, double> Gross
        {
            get; protected set;
        }

        [GridProperty(Id = 5, Header = "T(Fees)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2",
            HighlightConverter = typeof(CommonRowCurrencyDictionaryFormatter))]
        public virtual Dictionary<Currencies, double> Fees
        {
            get; protected set;
        }

        [GridProperty(Id = 6, Header = "T(Net)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2",
            HighlightConverter = typeof(CommonRowCurrencyDictionaryFormatter))]
        public virtual Dictionary<Currencies, double> Net
        {
            get; protected set;
        }

        /// <summary>
        /// Best, LossFromTop and UsedBuyingPower have no HighlightConverter, unlike the other
        /// currency columns.
        /// </summary>
        [GridProperty(Id = 7, Header = "T(Best)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2")]
        public virtual Dictionary<Currencies, double> Best
        {
            get; protected set;
        }

        [GridProperty(Id = 8, Header = "T(LFT)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2")]
        public virtual Dictionary<Currencies, double> LossFromTop
        {
            get; protected set;
        }

        /// <summary>
        /// This works like FormattableQnty but reads TotalQnty, and it has no highlight converter.
        /// </summary>
        [GridProperty(Id = 9, Header = "T(TotalQty)", FontWeightString = "Bold", IsVisible = false, Order = 100, ValueConverter = typeof(FormattableSizeToStringConverter))]
        public FormattableSize FormattableTotalQnty
        {
            get
            {
                return _formatter.FormatSize(TotalQnty);
            }
        }

        [GridProperty(Id = 10, Header = "T(UsedBuyingPower)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "N2")]
        public virtual Dictionary<Currencies, double> UsedBuyingPower
        {
            get;
            protected set;
        }

        /// <summary>
        /// This column uses a custom pattern that allows up to ten fractional digits, instead of
        /// the fixed two of "N2".
        /// </summary>
        [GridProperty(Id = 11, Header = "T(GrossInTicks)", FontWeightString = "Bold", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowCurrencyDictionaryFormatter), ValueConverterParameter = "#.##########",
            HighlightConverter = typeof(CommonRowCurrencyDictionaryFormatter))]
        public virtual Dictionary<Currencies, double> GrossInTicks
        {
            get;
            protected set;
        }

        /// <summary>
        /// The setter raises change for FormattableQnty, because that name is the bound column;
        /// Qnty itself has no GridProperty.
        /// </summary>
        public virtual long Qnty
        {
            get { return _qnty; }
            protected set
            {
                _qnty = value;
                RaisePropertyChanged("FormattableQnty");
            }
        }

        public virtual long TotalQnty
        {
            get { return _totalQnty; }
            protected set
            {
                _totalQnty = value;
                RaisePropertyChanged("FormattableTotalQnty");
            }
        }


        /// <summary>
        /// Resetting Qnty and TotalQnty raises change for them at once. Clearing the dictionaries
        /// raises nothing, so the grid keeps showing the old money values until EndUpdate.
        /// </summary>
        public void StartUpdate()
        {
            Qnty = 0;
            TotalQnty = 0;
            Unreal.Clear();
            RealizedGross.Clear();
            Gross.Clear();
            Fees.Clear();
            Net.Clear();
            Best.Clear();
            LossFromTop.Clear();
            UsedBuyingPower.Clear();
            GrossInTicks.Clear();
        }

        /// <summary>
        /// Counts are added across all currencies, while money values are added per currency.
        /// Example: (USD, qty 100, unreal 5), then (USD, -40, -2), then (EUR, 10, 3) give Qnty 70
        /// and Unreal {USD: 3, EUR: 3}. Each call raises FormattableQnty and FormattableTotalQnty
        /// again.
        /// </summary>
        public void AddData(Currencies currency, long qty, double unreal, double realizedGross, double gross, double fees, double net, double best, double lossFromTop, long totalQty, double usedBuyingPower, double grossInTicks)
        {
            Qnty += qty;
            TotalQnty += totalQty;

            AddToCurrencyDictionary(currency, Unreal, unreal);
            AddToCurrencyDictionary(currency, RealizedGross, realizedGross);
            AddToCurrencyDictionary(currency, Gross, gross);
            AddToCurrencyDictionary(currency, Fees, fees);
            AddToCurrencyDictionary(currency, Net, net);
            AddToCurrencyDictionary(currency, Best, best);
            AddToCurrencyDictionary(currency, LossFromTop, lossFromTop);
            AddToCurrencyDictionary(currency, UsedBuyingPower, usedBuyingPower);
            AddToCurrencyDictionary(currency, GrossInTicks, grossInTicks);
        }

        /// <summary>
        /// The dictionaries were changed in place, so only these explicit notices tell the bindings
        /// to read them again. The counts were already announced by their setters.
        /// </summary>
        public void EndUpdate()
        {
            RaisePropertyChanged("Unreal");
            RaisePropertyChanged("RealizedGross");
            RaisePropertyChanged("Gross");
            RaisePropertyChanged("Fees");
            RaisePropertyChanged("Net");
            RaisePropertyChanged("Best");
            RaisePropertyChanged("LossFromTop");
            RaisePropertyChanged("UsedBuyingPower");
            RaisePropertyChanged("GrossInTicks");
        }

        /// <summary>
        /// The first value for a currency inserts an entry, and later values add to it. A currency
        /// with no AddData since StartUpdate is missing from the dictionary, not present with zero.
        /// </summary>
        private static void AddToCurrencyDictionary(Currencies currency, Dictionary<Currencies, double> dictionary, double value)
        {
            if (dictionary.ContainsKey(currency))
            {
                dictionary[currency] += value;
            }
            else
            {
                dictionary.Add(currency, value);
            }
        }

        /// <summary>
        /// The sender and the event arguments are ignored; any redraw request re-announces both
        /// formatted count columns.
        /// </summary>
        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged("FormattableQnty");
            RaisePropertyChanged("FormattableTotalQnty");
        }
    }
}
