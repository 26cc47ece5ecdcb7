/*
 * Turns a bar index into a timestamp while holding a lock on the coordinate manager's SyncRoot.
 * Indices inside the stored range return the stored value. Indices before or past it are
 * extrapolated from the first or last stored value in steps of BarTimeFrame seconds, and a fixed
 * default date serves as the base when nothing is stored.
 */
using System;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
using SciChart.Charting.ChartModifiers;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
	public class PanelCoordinateValueProvider : IPanelCoordinateValueProvider
	{
		private readonly ChartPanelViewModel panelViewModel;
	    private readonly IPointCoordinateManager<DateTime> pointCoordinateManager;

	    public PanelCoordinateValueProvider(ChartPanelViewModel panelViewModel, IPointCoordinateManager<DateTime> pointCoordinateManager)
		{
            this.panelViewModel = panelViewModel;
            this.pointCoordinateManager = pointCoordinateManager;
		}

		public DateTime GetPointCoordinateAtIndex(int index)
		{
            var defaultCoordinateValue = new DateTime(2013, 11, 20);
		    lock (this.pointCoordinateManager.SyncRoot)
		    {
		        if (index < 0)
		        {
		            // A negative index steps backwards from the first point: with BarTimeFrame 60,
		            // index -2 gives the first value minus 120 seconds.
		            var offset = index;
                    var currentMinValue = (this.pointCoordinateManager.Count > 0
		                                ? this.pointCoordinateManager[0]
		                                : defaultCoordinateValue);

                    return currentMinValue.AddSeconds(panelViewModel.BarTimeFrame * offset);

		        }

		        if (index < this.pointCoordinateManager.Count)
		        {
		            return this.pointCoordinateManager[index];
		        }

		        // Index Count maps to one step past the last value. With Count 10 and BarTimeFrame
		        // 60, index 12 gives offset 3, which is the last value plus 180 seconds.
		        var lastIndexOffset = (index - this.pointCoordinateManager.Count + 1);
		        var currentMaxValue = (this.pointCoordinateManager.Count > 0
		                            ? this.pointCoordinateManager[this.pointCoordinateManager.Count - 1]
		                            : defaultCoordinateValue);
		        return currentMaxValue.AddSeconds(panelViewModel.BarTimeFrame * lastIndexOffset);
		    }
		}
	}
}
