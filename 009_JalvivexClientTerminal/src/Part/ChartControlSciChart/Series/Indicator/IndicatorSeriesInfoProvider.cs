/*
 * Lets callers read and write an indicator's query parameters (ticker, interval, phases, date
 * range) on the aggregated market data settings found by walking up the ParentSettings links from
 * the indicator. The constructor walks the chain once and subscribes to every link. A
 * ParentSettings change on any link tears the whole chain down and walks it again, so root and the
 * subscriptions always match the current chain. Dispose must be called to detach from every link.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    /// <summary>
    /// Query parameters of an indicator: those of the market data series at the root of its parent
    /// chain. A new parent anywhere in the chain raises ChainChanged, new parameters of an indicator
    /// it reads raise IndicatorParametersChanged, and the changes of the root and of the indicator
    /// itself (its visibility, say) are passed on.
    /// </summary>
    public class IndicatorSeriesInfoProvider : IIndicatorSeriesInfoProvider
    {
        private readonly IIndicatorSeriesSettings settings;
        /// <summary>
        /// Every settings object the walk visited, starting with the indicator's own; kept so each
        /// handler can be detached on a rewalk or on Dispose.
        /// </summary>
        private readonly List<ISeriesSettings> chain = new List<ISeriesSettings>();
        /// <summary>
        /// First link that is aggregated market data settings. The walk does not stop there, so any
        /// links above it are subscribed too. Null when no link qualifies.
        /// </summary>
        private IAggregatedMarketDataSeriesSettings root;

        public IndicatorSeriesInfoProvider(IIndicatorSeriesSettings settings)
        {
            this.settings = settings;
            SubscribeToChain();
        }

        private void SubscribeToChain()
        {
            // The walk ends at the first link that is not indicator settings or has no parent. For
            // example, an indicator whose parent is another indicator whose parent is market data
            // settings gives three links, with the third as root.
            for (ISeriesSettings item = settings; item != null; item = (item as IIndicatorSeriesSettings)?.ParentSettings)
            {
                chain.Add(item);
                item.PropertyChanged += OnChainPropertyChanged;
                if (root == null)
                    root = item as IAggregatedMarketDataSeriesSettings;
            }
        }

        private void UnsubscribeFromChain()
        {
            foreach (var item in chain)
                item.PropertyChanged -= OnChainPropertyChanged;
            chain.Clear();
            root = null;
        }

        private void OnChainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Checked first, so a parent change on any link, the indicator itself included,
            // rebuilds the chain before anything else is raised.
            if (e.PropertyName == nameof(IIndicatorSeriesSettings.ParentSettings))
            {
                UnsubscribeFromChain();
                SubscribeToChain();
                ChainChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (!ReferenceEquals(sender, settings) && (e.PropertyName == nameof(IIndicatorSeriesSettings.IndicatorParameters) || e.PropertyName == nameof(IIndicatorSeriesSettings.IndicatorType)))
            {
                // Only other links reach here. The indicator's own parameters or type fall through
                // to the last branch and are passed on as PropertyChanged.
                IndicatorParametersChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (ReferenceEquals(sender, root) || ReferenceEquals(sender, settings))
            {
                // Changes on links between the indicator and the root that match none of the
                // branches above are dropped.
                PropertyChanged?.Invoke(this, e);
            }
        }

        public event EventHandler ChainChanged;

        public event EventHandler IndicatorParametersChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Ticker { get => root.Ticker; set => root.Ticker = value; }

        public ChartIntervals Interval { get => root.Interval; set => root.Interval = value; }

        public ObservableCollection<TradeScheduleEventType> FilterPhases { get => root.FilterPhases; set => root.FilterPhases = value; }

        public DateTime DataFrom { get => root.DataFrom; set => root.DataFrom = value; }

        public DateTime? DataTo { get => root.DataTo; set => root.DataTo = value; }

        public void Dispose()
        {
            UnsubscribeFromChain();
        }
    }
}
