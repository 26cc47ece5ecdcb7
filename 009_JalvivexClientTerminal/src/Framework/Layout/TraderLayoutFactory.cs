/*
 * Builds the default trader workspace by asking the base factory for default settings of each
 * form, giving each window its dimensions and tuning a few of them. ProduceLayout drives the whole
 * sequence: it creates the settings objects one after another and keeps the five market-data views
 * that must follow one ticker. Those five are the watch list, Level 2, time and sales and both
 * charts. After the forms are created it joins those five to the first link group and seeds that
 * group with the default ticker and market.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.Level2Form;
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
	public class TraderLayoutFactory : BaseLayoutFactory
	{
		/// <summary>
		/// Shared by the link info and both charts' panels, so all linked views start on the same
		/// instrument.
		/// </summary>
		public const string DefaultTicker = "AAPL~US";

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly ILinkManager linkManager;
		private readonly ITimeService timeService;
		private readonly MarketTimeService marketTimeService;
		
		/// <summary>
		/// All three services are resolved here, so a missing container registration fails when the
		/// factory is built, not midway through producing a layout.
		/// </summary>
		public TraderLayoutFactory(IWindsorContainer container) : base(container)
		{
			linkManager = container.Resolve<ILinkManager>();
			timeService = container.Resolve<ITimeService>();
			marketTimeService = container.Resolve<MarketTimeService>();
		}

		/// <summary>
		/// Forms whose settings are linked must exist before Link is called, which is why creation
		/// comes first and linking last.
		/// </summary>
		public override void ProduceLayout()
		{
			// production
			{
				ProduceMainSettings();
				ProduceOrderAndExecutionsSettings();
				ProducePositionsSettings();
				var watchListSettings = ProduceWatchListSettings();
				var level2Settings = ProduceLevel2Settings();
				var chart1Settings = ProduceChart1Settings();
				var chart2Settings = ProduceChart2Settings();
				var timeSalesSettings = ProduceTimeSalesSettings();
				ProduceNewHighNewLowSettings();
				ProduceClockSettings();

				// Assumes the link manager already holds at least one group; an empty Groups list
				// makes this index throw.
				var group = linkManager.Groups[0];
				Link(watchListSettings, group);
				Link(level2Settings, group);
				Link(timeSalesSettings, group);
				Link(chart1Settings, group);
				Link(chart2Settings, group);

				// The group's ticker is assigned only after every member has been linked.
				group.LinkInfo = (LinkInfoWrapper)ProduceLinkInfo();
			}
		}

		/// <summary>
		/// Each call builds a new LinkInfo, so the group and the Level 2 form get separate objects
		/// carrying the same ticker and market. The result is converted explicitly to
		/// LinkInfoWrapper wherever it is stored.
		/// </summary>
		private LinkInfo ProduceLinkInfo()
		{
			return new LinkInfo(DefaultTicker, MajorMarkets.USMARKET.ToSegmentOrMarket());
		}

		/// <summary>
		/// A new array is built on each call, and its order is the order in which the rows are
		/// added to the watch list.
		/// </summary>
		private IEnumerable<WatchListItem> ProduceWatches()
		{
			return new[]{
				new WatchListItem { Ticker="BTC/USD~UTEX" },
				new WatchListItem { Ticker="ETH/USD~UTEX" },
				new WatchListItem { Ticker="LTC/USD~UTEX" },
				new WatchListItem { Ticker="BCH/USD~UTEX" },
				new WatchListItem { Ticker="SPY~US" },
				new WatchListItem { Ticker="GS~US" },
				new WatchListItem { Ticker="V~US" },
				new WatchListItem { Ticker="X~US" },
			};
		}

		///////////////////////////////////////////////////////

		private void ProduceMainSettings()
		{
			var mainFormSettings = ProduceDefaultMainFormSettings();
			// The four numbers go to the base class's SetWindowDimensions unchanged; this form and
			// the watch list share the second and fourth values (80, 20).
			SetWindowDimensions(mainFormSettings.WindowSettings, 0, 80, 37, 20);
		}

		private void ProduceOrderAndExecutionsSettings()
		{
			var orders = ProduceDefaultOrdersAndExecutionsSettings();
			SetWindowDimensions(orders.WindowSettings, 70, 40, 26, 40);
			orders.OpenTab = CompositeOrdersType.OpenOrders;
		}

		private void ProducePositionsSettings()
		{
			var positions = ProduceDefaultPositionsFormSettings();
			SetWindowDimensions(positions.WindowSettings, 70, 0, 26, 40);
			positions.OpenTab = PositionsTabType.OpenPositions;
		}

		private WatchListFormSettings ProduceWatchListSettings()
		{
			var watchListSettings = ProduceDefaultWatchListFormSettings();
			SetWindowDimensions(watchListSettings.WindowSettings, 37, 80, 26, 20);

			// Items are appended to whatever the default watch list already contains, not swapped
			// in for it.
			foreach (var w in ProduceWatches())
			{
				watchListSettings.DisplaySettings.Items.Add(w);
			}

			return watchListSettings;
		}

		private Level2FormSettings ProduceLevel2Settings()
		{
			var l2Settings = ProduceDefaultLevel2FormSettings();
			SetWindowDimensions(l2Settings.WindowSettings, 11, 0, 59, 20);
			// Level 2 gets its own link info, in addition to the one it will receive through the
			// group.
			l2Settings.LinkInfo = (LinkInfoWrapper)ProduceLinkInfo();

			l2Settings.StaticLevel2Settings.FontColor = new StorableColor(0, 0, 0);

			// The default price-level colours are cleared so that exactly these four backgrounds
			// are used, in this order, with the PriceLevels scheme.
			l2Settings.StaticLevel2Settings.ColorScheme = ColorScheme.PriceLevels;
			l2Settings.StaticLevel2Settings.PriceLevelItems.Clear();
			l2Settings.StaticLevel2Settings.PriceLevelItems.Add(new Level2BackColorItem { BackColor = new StorableColor(225, 239, 250) });
			l2Settings.StaticLevel2Settings.PriceLevelItems.Add(new Level2BackColorItem { BackColor = new StorableColor(195, 223, 244) });
			l2Settings.StaticLevel2Settings.PriceLevelItems.Add(new Level2BackColorItem { BackColor = new StorableColor(173, 212, 241) });
			l2Settings.StaticLevel2Settings.PriceLevelItems.Add(new Level2BackColorItem { BackColor = new StorableColor(153, 201, 237) });

			// After the clear, the allowed list holds exactly the thirteen headers added below,
			// all visible. Setting the size units in between does not affect the list.
			l2Settings.StaticLevel2Settings.AllowedMMs.Clear();
			l2Settings.UtexSizeUnits = SizeUnits.Lots;
			l2Settings.HitBtcSizeUnits = SizeUnits.Lots;
			
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "NYSE", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "NSDQ", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "PACX", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "BAB", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "BATS", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "BYX", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "EDGX", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "EDGA", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "EXB", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "NQPX", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "NQBX", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "EAB", Visible = true });
			l2Settings.StaticLevel2Settings.AllowedMMs.Add(new Level2MmSelectableItem { Header = "ARB", Visible = true });

			return l2Settings;
		}

		private ChartFormSettings ProduceChart1Settings()
		{
			var chartSettings = ProduceDefaultChartFormSettings();
			SetWindowDimensions(chartSettings.WindowSettings, 0, 33, 37, 47);

			chartSettings.ChartSettings.DefaultInterval = ChartIntervals.Min1;

			// Panels come back for the default ticker at 1-minute bars. Panels with no bars series
			// are added unchanged.
			foreach (var panel in ChartControlSettingsManager.ProducePanels(DefaultTicker, ChartIntervals.Min1, false, timeService, new ChartSettingsBackend()))
			{
				// Only the first bars series in a panel gets an indicator; any further bar series
				// are left as they are.
				var candles = panel.Series.OfType<BarsSeriesSettings>().FirstOrDefault();
				if (candles != null)
				{
					// The type is kept open generic so its metadata can be read from it.
					// IndicatorType below closes it over DateTime.
					var type = typeof (ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle.EmaIndicatorDataProvider<>);
					var meta = IndicatorMetadata.GetMetadata(type);

					// The series forms a chain: the candles feed a close-price provider, and that
					// provider feeds the EMA with its default parameters and metadata colours. The
					// close-price step exists only as the parent link and is not added to the
					// panel.
					panel.Series.Add(new IndicatorSeriesSettings
					{
						IsSelected = true,

						DisplayStyle = XyDisplayStyle.Line,
						AntiAliasing = true,
						LineColor = (StorableColor)meta.LineColor,
						FillColor = (StorableColor)meta.FillColor,
						LineThickness = 2,
						Name = meta.DisplayName,

						IndicatorType = type.MakeGenericType(typeof(DateTime)),
						IndicatorParameters = meta.GetDefaultParameters(),
						ParentSettings = new IndicatorSeriesSettings
						{
							IndicatorType = typeof (ClosePriceDataProvider),
							ParentSettings = candles
						}
					});
				}

				// The panel is added whether or not an indicator was attached to it.
				chartSettings.ChartSettings.Panels.Add(panel);
			}

			return chartSettings;
		}

		
		private ChartFormSettings ProduceChart2Settings()
		{
			var chartSettings = ProduceDefaultChartFormSettings();
			SetWindowDimensions(chartSettings.WindowSettings, 37, 33, 33, 47);

			chartSettings.ChartSettings.DefaultInterval = ChartIntervals.Min15;

			// Same panel set as chart 1, but on 15-minute bars and with no indicator added.
			foreach (var panel in ChartControlSettingsManager.ProducePanels(DefaultTicker, ChartIntervals.Min15, false, timeService, new ChartSettingsBackend()))
			{
				chartSettings.ChartSettings.Panels.Add(panel);
			}

			return chartSettings;
		}

		private TimeSalesFormSettings ProduceTimeSalesSettings()
		{
			var tapeSettings = ProduceDefaultTimeSalesFormSettings();
			// The first and third values (11, 59) match the Level 2 window's.
			SetWindowDimensions(tapeSettings.WindowSettings, 11, 20, 59, 13);
			return tapeSettings;
		}

		private void ProduceNewHighNewLowSettings()
		{
			var nhnlSettings = ProduceDefaultNewHighNewLowFormSettings();
			// The new-high/new-low and clock forms are positioned but not linked to the group.
			SetWindowDimensions(nhnlSettings.WindowSettings, 63, 80, 33, 20);
		}

		private void ProduceClockSettings()
		{
			var clockSettings = ProduceDefaultClockFormSettings();
			SetWindowDimensions(clockSettings.WindowSettings, 0, 0, 11, 33);
		}
	}
}
