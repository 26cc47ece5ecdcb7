/*
 * Describes a saved chart zoom in one of two forms: a bar count from the start plus a trailing
 * gap, or a date range. IntervalType tags which pair of properties is meaningful. Each constructor
 * resets the struct, then sets the kind and its pair, so the unused pair stays at 0 or
 * DateTime.MinValue. ToString formats only the pair that matches the tag.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
	using System;

	public struct SavableChartZoomInterval
	{
		public SavableChartZoomInterval(int barsInViewport, int gapAfterLastBar)
		{
			// A struct constructor must fully assign the instance before calling the property
			// setters, and resetting to the default satisfies that rule.
			this = new SavableChartZoomInterval();

			this.IntervalType = ChartZoomIntervalType.BarsFromStart;
			this.BarsInViewport = barsInViewport;
			this.GapAfterLastBar = gapAfterLastBar;
		}

		public SavableChartZoomInterval(DateTime zoomFrom, DateTime zoomTo)
		{
			this = new SavableChartZoomInterval();

			this.IntervalType = ChartZoomIntervalType.DateInterval;
			this.ZoomFrom = zoomFrom;
			this.ZoomTo = zoomTo;
		}

		#region Public Properties

		public ChartZoomIntervalType IntervalType { get; set; }
		public int BarsInViewport { get; set; }
		public int GapAfterLastBar { get; set; }
		public DateTime ZoomFrom { get; set; }
		public DateTime ZoomTo { get; set; }
		#endregion

		#region Public Methods

		public override string ToString()
		{
			switch(this.IntervalType)
			{
				case ChartZoomIntervalType.None:
					return this.IntervalType.ToString();
				case ChartZoomIntervalType.BarsFromStart:
					// For example, BarsInViewport 100 and GapAfterLastBar 5 give "100 bars from
					// start with 5-bar gap".
					return $@"{this.BarsInViewport} bars from start with {this.GapAfterLastBar}-bar gap";
				case ChartZoomIntervalType.DateInterval:
					return $@"Time between {this.ZoomFrom} and {this.ZoomTo}";
				default:
					// Any value not handled above, such as an integer cast to the enum, throws
					// instead of producing text.
					throw new InvalidOperationException("Unknown interval type " + this.IntervalType);
			}
		}
		#endregion
	}
}
