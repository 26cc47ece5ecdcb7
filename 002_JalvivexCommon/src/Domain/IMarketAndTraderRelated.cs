/*
 * Combines the market and trader relations into one interface a type can implement.
 */
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.Common.Domain
{
	public interface IMarketAndTraderRelated : IMarketRelated, ITraderRelated
	{
	}
}
