/*
 * Maps a point index on a panel to its DateTime X coordinate.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public interface IPanelCoordinateValueProvider
    {
		System.DateTime GetPointCoordinateAtIndex(int index);
    }
}
