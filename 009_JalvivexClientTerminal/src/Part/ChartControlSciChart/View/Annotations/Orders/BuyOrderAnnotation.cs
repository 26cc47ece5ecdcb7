/*
 * Marks buy orders as their own annotation type; it adds nothing to the inherited full-width order
 * line.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders
{
    public class BuyOrderAnnotation : OrderAnnotation
    {
        public BuyOrderAnnotation()
        {

        }
    }
}
