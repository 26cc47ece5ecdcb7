/*
 * Assembles a default window layout. Each Produce...Settings method takes a default settings
 * object from the base factory and sets its window placement and a few form options. ProduceLayout
 * then attaches the watch list, chart, time and sales, and Level 2 settings to the first link
 * group, and points that group at DefaultTicker on the US market. Only those four methods return
 * their settings, because ProduceLayout needs them for linking; the other five adjust their
 * objects and drop the reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
using Jalvivex.ClientTerminal.Part.Clock;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.NewHighNewLowForm;
using Jalvivex.ClientTerminal.Part.PositionsForm;
using Jalvivex.ClientTerminal.Part.TimeSalesForm;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.ClientTerminal.Part.WatchListForm;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Castle.Windsor;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public class ProLayoutFactory : BaseLayoutFactory
    {
        /// <summary>
        /// Shared by the group link, the Level 2 link, the watch list and the chart panels, so all
        /// of them start on the same ticker.
        /// </summary>
        public const string DefaultTicker = "JNJ~US";

        private readonly ILinkManager linkManager;
        private readonly ITimeService timeService;

        /// <summary>
        /// Both services are resolved once, here. timeService is used only when building chart
        /// panels, and linkManager only when linking in ProduceLayout.
        /// </summary>
        public ProLayoutFactory(IWindsorContainer container) : base(container)
        {
            linkManager = container.Resolve<ILinkManager>();
            timeService = container.Resolve<ITimeService>();
        }

        /// <summary>
        /// All settings methods run before any linking, since Link needs the watch list, chart,
        /// time and sales, and Level 2 objects they return.
        /// </summary>
        public override void ProduceLayout()
        {
            ProduceMainSettings();
            ProduceOrderAndExecutionsSettings();
            ProducePositionsSettings();
            var settingsTimeSales = ProduceTimeSalesSettings();
            var settingsLevel2 = ProduceLevel2Settings();
            var settingsWatchList = ProduceWatchListSettings();
            var settingsChart = ProduceChartSettings();
            ProduceNewHighNewLowSettings();
            ProduceClockSettings();

            // Indexes the first group directly, so linkManager must already hold at least one
            // group when the layout is produced.
            var settings = linkManager.Groups[0];
            // Link dynamic forms
            Link(settingsWatchList, settings);
            Link(settingsChart, settings);
            Link(settingsTimeSales, settings);
            Link(settingsLevel2, settings);
            // Set link to DE
            settings.LinkInfo = ProduceLinkInfo();
        }

        /// <summary>
        /// Pairs DefaultTicker with the segment-or-market converted from MajorMarkets.USMARKET; no
        /// other market appears anywhere in this layout.
        /// </summary>
        private LinkInfo ProduceLinkInfo()
        {
            var major = MajorMarkets.USMARKET;
            var segment = major.ToSegmentOrMarket();

            return new LinkInfo(DefaultTicker, segment);
        }

        /// <summary>
        /// Twenty fixed tickers, with DefaultTicker among them so the linked ticker also shows in
        /// the watch list; a new array is built on each call.
        /// </summary>
        private IEnumerable<WatchListItem> ProduceWatches()
        {
            return new[]
            {
                new WatchListItem {Ticker = "BABA~US"},
                new WatchListItem {Ticker = "BAC~US"},
                new WatchListItem {Ticker = "XOM~US"},
                new WatchListItem {Ticker = "FB~US"},
                new WatchListItem {Ticker = "GE~US"},
                new WatchListItem {Ticker = "GS~US"},
                new WatchListItem {Ticker = "IBM~US"},
                new WatchListItem {Ticker = DefaultTicker},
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
                new WatchListItem {Ticker = "V~US"},
            };
        }

        #region Main settings

        private void ProduceMainSettings()
        {
            var mainSettings = ProduceDefaultMainFormSettings();
            // The values of the main, watch list and new high/new low forms chain edge to edge.
            // Their first plus third values give 0+37=37, 37+26=63 and 63+37=100, and all three
            // share 80 and 20 as second and fourth values.
            SetWindowDimensions(mainSettings.WindowSettings,
                0.0, 80.00, 37.00, 20.00);
        }

        #endregion

        #region L2 settings

        private Level2FormSettings ProduceLevel2Settings()
        {
            var level2Settings = ProduceDefaultLevel2FormSettings();
            // Time and sales shares the first and third values (11 and 59), and its second value
            // 20 equals this form's 0 plus 20.
            SetWindowDimensions(level2Settings.WindowSettings,
                11.00, 0.00, 59.00, 20.00);

            level2Settings.LinkInfo = ProduceLinkInfo();
            level2Settings.StaticLevel2Settings.FontColor = new StorableColor(0, 0, 0);
            level2Settings.StaticLevel2Settings.ColorScheme = ColorScheme.PriceLevels;
            // Clearing first drops whatever price levels the default settings carried, leaving
            // exactly the four added below.
            level2Settings.StaticLevel2Settings.PriceLevelItems.Clear();
            level2Settings.StaticLevel2Settings.PriceLevelItems.Add(
                new Level2BackColorItem {BackColor = new StorableColor(225, 239, 250)});
            level2Settings.StaticLevel2Settings.PriceLevelItems.Add(
                new Level2BackColorItem {BackColor = new StorableColor(195, 223, 244)});
            level2Settings.StaticLevel2Settings.PriceLevelItems.Add(
                new Level2BackColorItem {BackColor = new StorableColor(173, 212, 241)});
            level2Settings.StaticLevel2Settings.PriceLevelItems.Add(
                new Level2BackColorItem {BackColor = new StorableColor(153, 201, 237)});
            return level2Settings;
        }

        #endregion

        #region Order settings

        private void ProduceOrderAndExecutionsSettings()
        {
            var orderSettings = ProduceDefaultOrdersAndExecutionsSettings();
            // The positions form has the same first and third values (70 and 30), and its second
            // value 0 plus fourth value 40 reaches this form's 40.
            SetWindowDimensions(orderSettings.WindowSettings,
                70.00, 40.00, 30.00, 40.00);

            orderSettings.OpenTab = CompositeOrdersType.OpenOrders;
        }

        #endregion

        #region Position settings

        private void ProducePositionsSettings()
        {
            var positionSettings = ProduceDefaultPositionsFormSettings();
            SetWindowDimensions(positionSettings.WindowSettings,
                70.00, 00.00, 30.00, 40.00);
            positionSettings.OpenTab = PositionsTabType.OpenPositions;
        }

        #endregion

        #region Watch list Settings

        private WatchListFormSettings ProduceWatchListSettings()
        {
            var watchListSettings = ProduceDefaultWatchListFormSettings();
            SetWindowDimensions(watchListSettings.WindowSettings, 37.00, 80.00, 26.00, 20.00);

            // Items are appended to whatever the default settings already list; nothing is
            // cleared, unlike the Level 2 price levels.
            foreach (var watchListItem in ProduceWatches())
            {
                watchListSettings.DisplaySettings.Items.Add(watchListItem);
            }

            return watchListSettings;
        }

        #endregion

        #region Chart settings

        private ChartFormSettings ProduceChartSettings()
        {
            var chartSettings = ProduceDefaultChartFormSettings();
            // The second value 33 equals the clock's 0 plus 33, and 33 plus 47 reaches the 80 used
            // by the bottom-row forms.
            SetWindowDimensions(chartSettings.WindowSettings, 00.00, 33.00, 70.00, 47.00);

            chartSettings.ChartSettings.DefaultInterval = ChartIntervals.Min1;

            chartSettings.OrderPanelVisible = true;
            // Panels are built for the same ticker and 1-minute interval set just above, so the
            // chart opens on DefaultTicker at that interval.
            var panels = ChartControlSettingsManager.ProducePanels(DefaultTicker, ChartIntervals.Min1, false, timeService, new ChartSettingsBackend());
            foreach (var panelSettings in panels)
            {
                // Only the first bars series of each panel gets an EMA.
                var bars = panelSettings.Series.FirstOrDefault(x => x is BarsSeriesSettings);
                if (bars != null)
                {
                    // Metadata is looked up on the open generic type, while the series itself
                    // stores that type closed over DateTime.
                    var indicatorType = typeof(EmaIndicatorDataProvider<>);
                    var indicatorMetadata = IndicatorMetadata.GetMetadata(indicatorType);

                    var emaSettings = new IndicatorSeriesSettings
                                          {
                                              DisplayStyle = XyDisplayStyle.Line,
                                              AntiAliasing = true,
                                              LineColor = indicatorMetadata.LineColor,
                                              FillColor =  indicatorMetadata.FillColor,
                                              LineThickness = 2,
                                              Name = indicatorMetadata.DisplayName,
                                              IndicatorType = indicatorType.MakeGenericType(typeof(DateTime)),
                                              IndicatorParameters = indicatorMetadata.GetDefaultParameters(),
                                              ParentSettings = 
                                              new IndicatorSeriesSettings
                                                  {
                                                      IndicatorType = typeof (ClosePriceDataProvider),
                                                      ParentSettings =  bars,
                                                  },
                                              IsSelected = true                                              
                                          };
                    panelSettings.Series.Add(emaSettings);

                }
                else
                    logger.Error("Bars can not be null");
                // Runs whether or not a bars series was found, so a panel without bars is kept,
                // with an error logged and no EMA.
                chartSettings.ChartSettings.Panels.Add(panelSettings);
            }
            
            return chartSettings;
        }
        /// <summary>
        /// Static NLog logger, used only by ProduceChartSettings when a panel has no bars series.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region New High New Low Settings

        private void ProduceNewHighNewLowSettings()
        {
            var newHighNewLowSettings = ProduceDefaultNewHighNewLowFormSettings();
            // The first and third values, 63 and 37, close the bottom row at 100.
            SetWindowDimensions(newHighNewLowSettings.WindowSettings,
                63.00, 80.00, 37.00, 20.00);
        }

        #endregion

        #region Time&Sales Settings

        private TimeSalesFormSettings ProduceTimeSalesSettings()
        {
            var timeSalesSettings = ProduceDefaultTimeSalesFormSettings();
            SetWindowDimensions(timeSalesSettings.WindowSettings,
                11.00, 20.00, 59.00, 13.00);
            return timeSalesSettings;
        }
        #endregion

        #region ClockSettings

        private void ProduceClockSettings()
        {
            var clockSettings = ProduceDefaultClockFormSettings();
            // Width 11 matches the 11 where Level 2 and time and sales start, and height 33
            // matches where the chart starts.
            SetWindowDimensions(clockSettings.WindowSettings,
                0.00, 0.00, 11.00, 33.00);
        }
        #endregion
    }
}
