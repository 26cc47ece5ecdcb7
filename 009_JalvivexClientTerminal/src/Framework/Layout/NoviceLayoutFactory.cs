/*
 * Lays out a fixed novice workspace on a percentage grid of the primary screen. The main form and
 * chart span the top 70 percent, positions and orders sit below them, and a right-hand column
 * holds the clock, watch list and new-high/new-low window. The watch list, chart and
 * new-high/new-low window join the first link group, which then gets DefaultTicker on the US
 * market as its link info. The chart is built from one-minute panels for DefaultTicker, with an
 * EMA line added to each panel that has a bars series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
using Jalvivex.ClientTerminal.Part.Clock;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.NewHighNewLowForm;
using Jalvivex.ClientTerminal.Part.PositionsForm;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.ClientTerminal.Part.WatchListForm;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    /// <summary>
    /// Special factory for novice traders
    /// </summary>
    public class NoviceLayoutFactory : BaseLayoutFactory
    {
        /// <summary>
        /// Shared by the link info, the watch list and the chart panels, so all three start on the
        /// same instrument.
        /// </summary>
        public const string DefaultTicker = "BAC~US";

        private readonly ILinkManager linkManager;
        private readonly ITimeService timeService;

        public NoviceLayoutFactory(IWindsorContainer container) : base(container)
        {
            linkManager = container.Resolve<ILinkManager>();
            timeService = container.Resolve<ITimeService>();
        }

        /// <summary>
        /// Placement in percent (top, left, height, width): main 0,0,70,25; chart 0,25,70,55; clock
        /// 0,80,11,20; watch list 11,80,52,20; new-high/new-low 63,80,37,20; positions 70,0,30,40;
        /// orders 70,40,30,40. Together these rectangles tile the whole working area without gaps.
        /// </summary>
        public override void ProduceLayout()
        {
            ProduceMainSettings();
            ProduceOrderAndExecutionsSettings();
            ProducePositionsSettings();
            var watchListSettings = ProduceWatchListSettings();
            var chartFormSettings = ProduceChartSettings();
            var newHighNewLowSettings = ProduceNewHighNewLowSettings();
            ProduceClockSettings();
            // Requires the link manager to hold at least one group, and the first one is used.
            // Main, orders, positions and clock stay unlinked.
            var linkGroup = linkManager.Groups[0];
            Link(watchListSettings, linkGroup);
            Link(chartFormSettings, linkGroup);
            Link(newHighNewLowSettings, linkGroup);
            // Set after the windows are linked, so the group starts on DefaultTicker routed
            // through the US market.
            linkGroup.LinkInfo = (LinkInfoWrapper)ProduceLinkInfo();
        }

        private LinkInfo ProduceLinkInfo()
        {
            // The major market is converted to the segment-or-market form that LinkInfo takes
            // together with the ticker.
            var segmentOrMarket = SegmentOrMarketExtensions.ToSegmentOrMarket(MajorMarkets.USMARKET);
            return new LinkInfo(DefaultTicker, segmentOrMarket);
        }

        private IEnumerable<WatchListItem> ProduceWatches()
        {
            // The watch list gets these twenty entries in this order, with DefaultTicker second.
            return new[]
            {
                new WatchListItem {Ticker = "BABA~US"},
                new WatchListItem {Ticker = DefaultTicker},
                new WatchListItem {Ticker = "XOM~US"},
                new WatchListItem {Ticker = "FB~US"},
                new WatchListItem {Ticker = "GE~US"},
                new WatchListItem {Ticker = "GS~US"},
                new WatchListItem {Ticker = "IBM~US"},
                new WatchListItem {Ticker = "JNJ~US"},
                new WatchListItem {Ticker = "JPM~US"},
                new WatchListItem {Ticker = "MCD~US"},
                new WatchListItem {Ticker = "MSFT~US"},
                new WatchListItem {Ticker = "NFLX~US"},
                new WatchListItem {Ticker = "NKE~US"},
                new WatchListItem {Ticker = "NVDA~US"},
                new WatchListItem {Ticker = "PEP~US"},
                new WatchListItem {Ticker = "PFE~US"},
                new WatchListItem {Ticker = "PM~US"},
                new WatchListItem {Ticker = "SPY~US"},
                new WatchListItem {Ticker = "X~US"},
                new WatchListItem {Ticker = "V~US"}
            };
        }

        private void ProduceMainSettings()
        {
            var mainSettings = ProduceDefaultMainFormSettings();
            SetWindowDimensions(mainSettings.WindowSettings, 0, 0, 70, 25);
        }

        private void ProduceOrderAndExecutionsSettings()
        {
            var orderSettings = ProduceDefaultOrdersAndExecutionsSettings();
            SetWindowDimensions(orderSettings.WindowSettings, 70, 40, 30, 40);
            orderSettings.OpenTab = CompositeOrdersType.OpenOrders;
        }

        private void ProducePositionsSettings()
        {
            var positionSettings = ProduceDefaultPositionsFormSettings();
            SetWindowDimensions(positionSettings.WindowSettings, 70, 0, 30, 40);
            positionSettings.OpenTab = PositionsTabType.OpenPositions;
        }

        private WatchListFormSettings ProduceWatchListSettings()
        {
            var watchListSettings = ProduceDefaultWatchListFormSettings();
            SetWindowDimensions(watchListSettings.WindowSettings, 11, 80, 52, 20);
            // Items are appended to the display settings the manager returned, so any entries
            // already there stay ahead of these.
            foreach (var watch in ProduceWatches())
                watchListSettings.DisplaySettings.Items.Add(watch);
            return watchListSettings;
        }

        private ChartFormSettings ProduceChartSettings()
        {
            var chartFormSettings = ProduceDefaultChartFormSettings();
            SetWindowDimensions(chartFormSettings.WindowSettings, 0, 25, 70, 55);
            var chartSettings = chartFormSettings.ChartSettings;
            // DefaultInterval and the produced panels both use one-minute bars, and the order
            // panel is shown.
            chartSettings.DefaultInterval = ChartIntervals.Min1;
            chartFormSettings.OrderPanelVisible = true;
            // Panels are produced for DefaultTicker with a new ChartSettingsBackend and the time
            // service resolved in the constructor.
            var panelSettings = ChartControlSettingsManager.ProducePanels(DefaultTicker, ChartIntervals.Min1,
                                                                          false, timeService, new ChartSettingsBackend());

            foreach (var panelSetting in panelSettings)
            {
                // Only the first bars series of a panel is used as the EMA source.
                var barSetting = (from x in panelSetting.Series
                    where x is BarsSeriesSettings
                    select x).FirstOrDefault();
                if (barSetting != null)
                {
                    // Metadata is read from the open generic EMA type, while IndicatorType closes
                    // that type over DateTime. Line color, fill color, display name and default
                    // parameters all come from that metadata.
                    var type = typeof(EmaIndicatorDataProvider<>);
                    var md = IndicatorMetadata.GetMetadata(type);
                    // ParentSettings chains the data: bars series, then close-price provider, then
                    // EMA. The EMA is therefore computed on the closing prices of the panel's
                    // bars.
                    var indicatorSetting = new IndicatorSeriesSettings
                    {
                        DisplayStyle = Part.ChartControlSciChart.Series.Xy.XyDisplayStyle.Line,
                        AntiAliasing = true,
                        LineColor = md.LineColor,
                        FillColor = md.FillColor,
                        LineThickness = 2,
                        Name =
                            md.DisplayName,
                        IndicatorType = type.MakeGenericType(typeof (DateTime)),
                        IndicatorParameters = md.GetDefaultParameters(),
                        ParentSettings =
                            new IndicatorSeriesSettings
                            {
                                IndicatorType = typeof (ClosePriceDataProvider),
                                ParentSettings = barSetting
                            },
                        IsSelected = true
                    };
                    panelSetting.Series.Add(indicatorSetting);
                }
                else
                {
                    // A panel without a bars series is logged and still added, just without the
                    // EMA.
                    logger.Error("Bars can not be null");
                }
                // Panels are added to the chart settings in the order ProducePanels returned them.
                chartSettings.Panels.Add(panelSetting);
            }
            return chartFormSettings;
        }

        private NewHighNewLowFormSettings ProduceNewHighNewLowSettings()
        {
            var newHighNewLowSettings = ProduceDefaultNewHighNewLowFormSettings();
            SetWindowDimensions(newHighNewLowSettings.WindowSettings, 63, 80, 37, 20);
            return newHighNewLowSettings;
        }

        private void ProduceClockSettings()
        {
            var clockSettings = ProduceDefaultClockFormSettings();
            SetWindowDimensions(clockSettings.WindowSettings, 0, 80, 11, 20);
        }

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
