/*
 * Side of an order or execution: buy, sell, short sale or exempt sale.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public enum Side
	{
		Buy,
		Sell,
		SellShort,
		SellExempt
	}
}
