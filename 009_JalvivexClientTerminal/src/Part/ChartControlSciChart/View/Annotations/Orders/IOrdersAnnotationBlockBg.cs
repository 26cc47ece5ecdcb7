namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders
{
    /// <summary>
    /// Background side of the order lines; they do no background work of their own.
    /// </summary>
    public interface IOrdersAnnotationBlockBg
    {
    }
}
