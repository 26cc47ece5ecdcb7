/*
 * Joins the symbol and market relations into one interface for types having both.
 */
using Jalvivex.Common.Data;

namespace Jalvivex.Common.Domain
{
	public interface ISymbolAndMarketRelated : ISymbolRelated, IMarketRelated
	{
	}
}
