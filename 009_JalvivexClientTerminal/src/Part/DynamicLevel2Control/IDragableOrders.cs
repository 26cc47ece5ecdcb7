/*
 * Moves orders from one double price to another and looks up the quote line at a price.
 */
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
	public interface IDragableOrders
	{
		void MoveOrders(double fromPrice, double toPrice);

		QuoteLine GetLineAt(double price);
	}
}
