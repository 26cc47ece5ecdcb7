/*
 * An OrderAnnotation subtype that adds no members or behaviour of its own.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders {
	public class SellOrderAnnotation : OrderAnnotation {
		public SellOrderAnnotation() {
		}
	}
}
