/*
 * Kinds of dependency between orders: dependent-order cancelling or back-order activation.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public enum OrderDependencyType
	{
		DependentOrderCancelling,
		BackOrderActivation
	}
}
