/*
 * Carries the context for overriding a chart's default panel layout. The ticker, bar interval,
 * pre/post-market flag, time service and chart control settings are fixed at construction and
 * exposed read-only. Panels stays settable, so whoever receives these arguments can replace the
 * panel sequence.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt
{
	using System;
	using System.Collections.Generic;
	using Jalvivex.Common.Time;
	using Jalvivex.Common.Transport.Tcp.Messages.Data;

	public class OverrideDefaultPanelsArgs : EventArgs
	{
		private readonly string ticker;
		private readonly ChartIntervals interval;
		private readonly bool hidePrePostMarket;
		private readonly ITimeService timeService;
		private readonly IChartSettings controlSettings;

		public OverrideDefaultPanelsArgs(string ticker, ChartIntervals interval, bool hidePrePostMarket, ITimeService timeService, IChartSettings controlSettings, IEnumerable<PanelSettings> panels)
		{
			this.ticker = ticker;
			this.interval = interval;
			this.hidePrePostMarket = hidePrePostMarket;
			this.timeService = timeService;
			this.controlSettings = controlSettings;
			this.Panels = panels;
		}

		#region Public Properties

		public string Ticker => this.ticker;
		public ChartIntervals Interval => this.interval;
		public bool HidePrePostMarket => this.hidePrePostMarket;
		public ITimeService TimeService => this.timeService;
		public IChartSettings ControlSettings => this.controlSettings;
		/// <summary>
		/// The only settable member. It starts as the constructor's panels argument, and it is null
		/// if null was passed, because nothing checks it.
		/// </summary>
		public IEnumerable<PanelSettings> Panels { get; set; }
		#endregion
	}
}
