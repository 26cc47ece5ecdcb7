namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions
{
    /// <summary>
    /// Background side of the position lines; they do no background work of their own.
    /// </summary>
    public interface IPositionsAnnotationBlockBg
    {
    }
}
