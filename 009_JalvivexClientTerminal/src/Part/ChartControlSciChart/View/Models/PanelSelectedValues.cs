namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models
{
    /// <summary>
    /// One panel's entry in the chart tooltip under the mouse.
    /// </summary>
    public class PanelSelectedValues
    {
    }
}
