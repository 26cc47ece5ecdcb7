namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    /// <summary>
    /// Background side of the chart order entry; it does no background work of its own.
    /// </summary>
    public interface IChartOrderEntryViewModelBg
    {
    }
}
