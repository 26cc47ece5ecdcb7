using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using System.Drawing;
using System.Linq;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
#if BARS_SETTINGS_REPEAT // repeat of IBarsSeriesSettings.cs, which is built: its enum carries the display names and its interface the aggregated settings that callers read
	/// <summary>
	/// Defines display style of the series
	/// </summary>
	public enum BarsDisplayStyle
	{
		/// <summary>
		/// Displays classical bars - two vertical lines showing High-Low range with small horizontal lines representing Open (on the left) and Close (on the right)
		/// </summary>
		Bar,

		/// <summary>
		/// Displays a two-color (typically white and black) rectangle between Open and Close values. The line connecting these rectangles (representing one bar) follows High-Low value. 
		/// </summary>
		Candle,

		/// <summary>
		/// Displays the series as a zigzag line of Close prices
		/// </summary>
		Linear,

		/// <summary>
		/// Displays the area bound by the zigzag line of Close prices from the top and the bottom of the plot area from the bottom
		/// </summary>
		Mountain,

		/// <summary>
		/// Same as Linear, but drawn as steps: horizontal until the next Close, then vertical.
		/// </summary>
		DigitalLine,

        /// <summary>
        /// Same as Mountain, but the top edge is drawn as steps.
        /// </summary>
        DigitalMountain,
    }

    /// <summary>
    /// ShowLotPrice affects which data is loaded, while the other members affect only how it is
    /// drawn.
    /// </summary>
    public interface IBarsSeriesSettings : ISeriesSettings
	{
		/// <summary>
		/// Chart series display style. <see cref="BarsDisplayStyle"/>
		/// </summary>
		BarsDisplayStyle DisplayStyle { get; set; }

		/// <summary>
		/// Color of down-bars
		/// </summary>
		StorableColor DownLineColor { get; set; }

		/// <summary>
		/// Filling color of down bars
		/// </summary>
		StorableColor DownFillColor { get; set; }

		/// <summary>
		/// Some markets offer decent, execution speed and manner. Such markets distribute more prices details, i.e. reveal yet untradable prices, marked as LotPrice. Turn it On to display LotPrices.
		/// </summary>
		bool ShowLotPrice { get; set; }

		/// <summary>
		/// Turns on executions (past trades) display.
		/// </summary>
		bool ShowExecutionMarkers { get; set; }

		/// <summary>
		/// Position the X coordinate of execution markers at the bar's time, in the central point between prior and next bar if false.
		/// </summary>
		bool AlignExecutionMarkersToBarTime { get; set; }

		/// <summary>
		/// Position Y coordinate of the marker exactly at the execution price, otherwise, at the bar Open or Close, if false. Buy markers are positioned above the essential value, sell - below.
		/// </summary>
		bool AlignExecutionMarkersToBarPrices { get; set; }
	}

#endif
	/// <summary>
	/// Settings class used to store settings of <see cref="BarsSeriesViewModel"/> viewmodel
	/// </summary>
	/// <remarks>
	/// <see cref="BarsSeriesSettings"/> provides settings for displaying series of time-bound aggregated Open,High,Low,Close data arranged in <see cref="OhlcDataPoint"/> datapoints.
	/// Inherits and extends settings provided by <see cref="AggregatedMarketDataSeriesSettings"/> with bars display style settings and ability to display past trades.
	/// </remarks>
	[DebuggerDisplay("Bars \"{Name}\" {Ticker}")]
	public class BarsSeriesSettings : AggregatedMarketDataSeriesSettings, IBarsSeriesSettings
	{
		/// <summary>
		/// The default up colours are set here and the down defaults in the field initialisers. The
		/// fill colours use alpha 0xA0 so that gridlines show through filled candles and areas.
		/// </summary>
		public BarsSeriesSettings()
		{
            lineColor = Color.FromArgb(0x00, 0x87, 0xBE);
			fillColor = Color.FromArgb(0xA0, 0x00, 0x87, 0xBE);
		}

		/// <summary>
		/// Candle is the default for newly created settings.
		/// </summary>
		protected BarsDisplayStyle displayStyle = BarsDisplayStyle.Candle;

		public virtual BarsDisplayStyle DisplayStyle
		{
			get { return displayStyle; }
			// The property name is raised on every assignment, even when the value is unchanged;
			// the viewmodel switches on these names, so renaming a property breaks that handling
			// silently.
			set { displayStyle = value; NotifyPropertyChanged(() => DisplayStyle); }
		}

		/// <summary>
		/// The down defaults use the same red, and the fill is partly transparent, the same way the
		/// up colours are.
		/// </summary>
		protected StorableColor downLineColor = Color.FromArgb(0xCE, 0x00, 0x00);

		public virtual StorableColor DownLineColor
		{
			get { return downLineColor; }
			set { downLineColor = value; NotifyPropertyChanged(() => DownLineColor); }
		}

		protected StorableColor downFillColor = Color.FromArgb(0xA0, 0xCE, 0x00, 0x00);

		public virtual StorableColor DownFillColor
		{
			get { return downFillColor; }
			set { downFillColor = value; NotifyPropertyChanged(() => DownFillColor); }
		}

		/// <summary>
		/// Defaults to false. Because it feeds the provider settings, changing it makes the data
		/// load again rather than just redrawing.
		/// </summary>
		protected bool showLotPrice;

		public virtual bool ShowLotPrice
		{
			get { return showLotPrice; }
			set { showLotPrice = value; NotifyPropertyChanged(() => ShowLotPrice); }
		}

		protected bool showExecutionMarkers = false;

		public virtual bool ShowExecutionMarkers
		{
			get { return showExecutionMarkers; }
			set { showExecutionMarkers = value; NotifyPropertyChanged(() => ShowExecutionMarkers); }
		}
		
		/// <summary>
		/// By default execution markers line up with the bar time and the execution price; clearing
		/// these flags uses the positioning described on the interface.
		/// </summary>
		protected bool alignExecutionMarkersToBarTime = true;

		public virtual bool AlignExecutionMarkersToBarTime
		{
			get { return alignExecutionMarkersToBarTime; }
			set { alignExecutionMarkersToBarTime = value; NotifyPropertyChanged(() => AlignExecutionMarkersToBarTime); }
		}

		protected bool alignExecutionMarkersToBarPrices = true;

		public virtual bool AlignExecutionMarkersToBarPrices
		{
			get { return alignExecutionMarkersToBarPrices; }
			set { alignExecutionMarkersToBarPrices = value; NotifyPropertyChanged(() => AlignExecutionMarkersToBarPrices); }
		}
	}
}
