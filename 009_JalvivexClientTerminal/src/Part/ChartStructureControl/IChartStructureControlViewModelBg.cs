namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    /// <summary>
    /// Background side of the chart structure tree; it does no background work of its own.
    /// </summary>
    public interface IChartStructureControlViewModelBg
    {
    }
}
