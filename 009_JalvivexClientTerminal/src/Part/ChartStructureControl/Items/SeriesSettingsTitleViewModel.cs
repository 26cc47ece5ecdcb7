/*
 * Builds the display title (Ticker and Text) for one series settings object. Instances come from
 * GetInstance, which calls a memoized factory keyed on a creation-args object whose equality
 * combines the wrapped settings and the manager. The factory builds the instance with the
 * auto-notify proxy creator. A caller must call Subscribe to receive manager events and
 * Unsubscribe to release them. Every event raises Ticker and Text notifications. Text is built by
 * walking the indicator parent chain, with a ticker prefix when the manager reports more than one
 * ticker.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Utils;
using Castle.Core;
using JetBrains.Annotations;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    [Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
    public abstract class SeriesSettingsTitleViewModel : SeriesSettingsEquitable
    {
        #region Fields

        private readonly IChartSettingsManager manager;

        /// <summary>
        /// Holds the factory shared by every instance. Its key is the args class below, which
        /// overrides Equals and GetHashCode so that keys are compared by value.
        /// </summary>
        private static readonly System.Func<SeriesSettingsTitleViewModelCreationArgs, SeriesSettingsTitleViewModel> getInstanceMemoized = Memoization.ThreadsafeMemoize((System.Func<SeriesSettingsTitleViewModelCreationArgs, SeriesSettingsTitleViewModel>)GetInstanceInternal);

        /// <summary>
        /// The key for the memoized factory. It pairs the equitable settings wrapper with the
        /// manager.
        /// </summary>
        private class SeriesSettingsTitleViewModelCreationArgs
        {
            public readonly SeriesSettingsEquitable SettingsWrapper;
            public readonly IChartSettingsManager Manager;

            public SeriesSettingsTitleViewModelCreationArgs(SeriesSettingsEquitable settingsWrapper, IChartSettingsManager manager)
            {
                SettingsWrapper = settingsWrapper;
                Manager = manager;
            }

            public SeriesSettingsTitleViewModelCreationArgs(ISeriesSettings settings, IChartSettingsManager manager) : this(new SeriesSettingsEquitable(settings), manager) {}

            private bool Equals(SeriesSettingsTitleViewModelCreationArgs other)
            {
                return Equals(SettingsWrapper, other.SettingsWrapper) && Equals(Manager, other.Manager);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((SeriesSettingsTitleViewModelCreationArgs) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // The standard 397-multiplier combine, run unchecked so that overflow wraps
                    // instead of throwing. A null part adds 0.
                    return ((SettingsWrapper != null ? SettingsWrapper.GetHashCode() : 0) * 397) ^ (Manager != null ? Manager.GetHashCode() : 0);
                }
            }

            public static bool operator ==(SeriesSettingsTitleViewModelCreationArgs left, SeriesSettingsTitleViewModelCreationArgs right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(SeriesSettingsTitleViewModelCreationArgs left, SeriesSettingsTitleViewModelCreationArgs right)
            {
                return !Equals(left, right);
            }
        }

        #endregion

        /// <summary>
        /// The base class keeps the settings and exposes them as Settings, which Ticker and Text
        /// read.
        /// </summary>
        protected SeriesSettingsTitleViewModel([NotNull] ISeriesSettings settings, [NotNull] IChartSettingsManager manager) : base(settings)
        {
            this.manager = manager;
        }

        #region Public members

        /// <summary>
        /// Each call adds the handlers again, so calling it twice without Unsubscribe raises every
        /// notification twice. Until Unsubscribe runs, the manager keeps this instance reachable.
        /// </summary>
        public void Subscribe()
        {
            manager.TickerChanged += NotifyTickerAndTextChanged;
            manager.ParentChanged += NotifyTickerAndTextChanged;
            manager.ParamsChanged += NotifyTickerAndTextChanged;
        }

        public void Unsubscribe()
        {
            manager.TickerChanged -= NotifyTickerAndTextChanged;
            manager.ParentChanged -= NotifyTickerAndTextChanged;
            manager.ParamsChanged -= NotifyTickerAndTextChanged;
        }

        #endregion

        /// <summary>
        /// The settings argument is ignored, so a change to any series raised by the manager
        /// refreshes this title.
        /// </summary>
        private void NotifyTickerAndTextChanged([NotNull] ISeriesSettings settings)
        {
            RaisePropertyChanged(() => Ticker);
            RaisePropertyChanged(() => Text);
        }

        #region Public properties

        public virtual string Ticker
        {
            get { return GetTicker(Settings); }
        }

        public virtual string Text
        {
            // Passes multipleTickers = true when the manager holds more than one ticker, which
            // adds the "TICKER: " prefix.
            get { return GetText(Settings, Ticker, manager.TickerCount > 1); }
        }

        #endregion

        /// <summary>
        /// Follows indicator parents until it reaches settings that carry a ticker. Example: an
        /// indicator on a bars series returns the bars series' Ticker. Any other type throws.
        /// </summary>
        [NotNull]
        private static string GetTicker([NotNull] ISeriesSettings series)
        {
            var indicator = series as IIndicatorSeriesSettings;
            if (indicator != null) return GetTicker(indicator.ParentSettings);

            var ticker = series as ITickerSeriesSettings;
            if (ticker != null) return ticker.Ticker;

            throw new System.InvalidOperationException($"Unable to get ticker from series settings of type {(series == null ? "<null>" : series.GetType().FullName)}.");
        }

        [NotNull]
        private static string GetText([NotNull] ISeriesSettings series, [NotNull] string ticker, bool multipleTickers)
        {
            // In the format, {0} is the name and {1} is the ticker, so with several tickers a bars
            // series reads "EURUSD: Bars".
            var format = multipleTickers ? "{1}: {0}" : "{0}";

            var indicator = series as IIndicatorSeriesSettings;
            if (indicator != null)
            {
                var metadata = IndicatorMetadata.GetMetadata(indicator.IndicatorType);
                var name = metadata.DisplayName;
                var hasParent = indicator.ParentSettings is IIndicatorSeriesSettings;
                // True when the current indicator takes Ohlc or Ohlcv input; this stops the climb
                // below.
                var hasIncorrectParent = metadata.InputDataType == IndicatorDataType.Ohlcv ||
                                         metadata.InputDataType == IndicatorDataType.Ohlc;

                // Climbs while the current indicator takes non-bar input and its parent is itself
                // an indicator. name stays the starting indicator's DisplayName, but the
                // parameters used later come from whichever indicator the climb stopped at.
                while (!hasIncorrectParent & hasParent)
                {
                    indicator = (IIndicatorSeriesSettings) indicator.ParentSettings;
                    metadata = IndicatorMetadata.GetMetadata(indicator.IndicatorType);
                    hasParent = indicator.ParentSettings is IIndicatorSeriesSettings;
                    hasIncorrectParent = metadata.InputDataType == IndicatorDataType.Ohlcv ||
                                         metadata.InputDataType == IndicatorDataType.Ohlc;
                }

                // The chain ended at a non-bar-input indicator whose parent is not an indicator,
                // so only the name is shown, with no parameters.
                if (!hasIncorrectParent && !hasParent)
                {
                    return string.Format(format, name, ticker);
                }

                var parameters = indicator.IndicatorParameters;
                if (!hasParent)
                {
                    // Example: display name "Avg", parameter values 14 and 2, one ticker gives
                    // "Avg (14, 2)". With no parameters the text is just "Avg".
                    format += parameters.Count > 0 ? " ({2})" : "";
                    return string.Format(format, name, ticker, string.Join(", ", parameters.Values));
                }

                // {2} is the parent's text, built recursively without the ticker prefix, and {3}
                // is this indicator's parameters. Example: parameters "14" and parent text "Avg
                // (20)" give "Name (14, Avg (20))".
                format += parameters.Count > 0 ? " ({3}, {2})" : " ({2})";
                return string.Format(
                    format,
                    name,
                    ticker,
                    GetText(indicator.ParentSettings, ticker, false),
                    string.Join(", ", parameters.Values));
            }

            // Settings that are not indicators get a fixed localized label, still passed through
            // the ticker format.
            if (series is IBarsSeriesSettings)
            {
                return string.Format(format, Strings.T("Bars"), ticker);
            }

            if (series is IVolumesSeriesSettings)
            {
                return string.Format(format, Strings.T("Volumes"), ticker);
            }

            if (series is IVwapParentSeriesSettings)
            {
                return string.Format(format, Strings.T("VWAP"), ticker);
            }

            // Reached only for a type not handled above, including null, which the message reports
            // as "<null>".
            throw new System.InvalidOperationException($"Unable to get text from series settings of type {(series == null ? "<null>" : series.GetType().FullName)}.");
        }

        /// <summary>
        /// Returns the same title as Text wherever the object is turned into a string.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Builds the instance with the proxy creator, so the class's interceptor attribute can
        /// take effect. It passes the unwrapped settings and the manager as the constructor
        /// arguments.
        /// </summary>
        private static SeriesSettingsTitleViewModel GetInstanceInternal(SeriesSettingsTitleViewModelCreationArgs args)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<SeriesSettingsTitleViewModel>(args.SettingsWrapper.Settings, args.Manager);
        }

        public static SeriesSettingsTitleViewModel GetInstance([NotNull] ISeriesSettings seriesSettings, [NotNull] IChartSettingsManager manager)
        {
            // Builds a new args object on every call. Calls with equal args use the same memoized
            // factory key.
            return getInstanceMemoized(new SeriesSettingsTitleViewModelCreationArgs(seriesSettings, manager));
        }
    }
}
