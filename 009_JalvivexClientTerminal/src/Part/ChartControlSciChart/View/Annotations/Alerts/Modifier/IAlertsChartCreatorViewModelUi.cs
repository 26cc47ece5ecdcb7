namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    /// <summary>
    /// UI side of the alert creator; its members are called on the UI thread already.
    /// </summary>
    public interface IAlertsChartCreatorViewModelUi
    {
    }
}
