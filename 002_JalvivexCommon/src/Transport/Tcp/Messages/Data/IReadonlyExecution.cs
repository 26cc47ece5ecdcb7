/*
 * Read-only view of one fill: its id, side, executed quantity, price and time; Clone returns an
 * Execution.
 */
using System;
using Jalvivex.Common.Domain;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public interface IReadonlyExecution : ISymbolAndMarketRelated, ITraderRelated
	{
		string Id { get; }
		Side Side { get; }
		long ExecutedQty { get; }
		double ExecutedPrice { get; }
		DateTime ExecutionTime { get; }
		Execution Clone();
	}
}
