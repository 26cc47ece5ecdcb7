namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts
{
    /// <summary>
    /// Background side of the alert lines; they do no background work of their own.
    /// </summary>
    public interface IAlertsAnnotationBlockBg
    {
    }
}
