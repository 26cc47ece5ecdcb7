namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    /// <summary>
    /// Background side of the alert creator; it does no background work of its own.
    /// </summary>
    public interface IAlertsChartCreatorViewModelBg
    {
    }
}
