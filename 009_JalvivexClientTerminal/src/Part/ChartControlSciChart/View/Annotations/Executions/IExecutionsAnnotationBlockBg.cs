namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
    /// <summary>
    /// Background side of the execution markers; they do no background work of their own.
    /// </summary>
    public interface IExecutionsAnnotationBlockBg
    {
    }
}
