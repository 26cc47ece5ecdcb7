using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    /// <summary>
    /// The current position's line and the alert lines of the panel.
    /// </summary>
    public partial class ChartPanelViewModel
    {
        private PositionsAnnotationBlock positions;

        partial void AddPositionsAndAlerts(IDispatcherProvider uiDispatcher)
        {
            AddBlock(positions = PositionsAnnotationBlock.Create(uiDispatcher, Context, PositionsZIndex));
            AddBlock(AlertsAnnotationBlock.Create(uiDispatcher, Context, AlertsZIndex));
        }

        partial void SetPositionsLotSize(double lotSize)
        {
            positions.LotSize = lotSize;
        }
    }
}
