namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation
{
    /// <summary>
    /// Background side of the yesterday close line; it does no background work of its own.
    /// </summary>
    public interface IYesterdayCloseAnnotationBlockBg
    {
    }
}
