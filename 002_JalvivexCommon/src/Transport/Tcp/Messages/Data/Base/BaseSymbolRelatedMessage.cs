/*
 * Base for symbol-keyed messages; derives Market from Symbol once through SymbolUtils and caches
 * it, so a later Symbol change leaves Market unchanged.
 */
using Jalvivex.Common.Domain;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data.Base
{
	public abstract class BaseSymbolRelatedMessage : ISymbolAndMarketRelated
	{
		public abstract string Symbol { get; set; }
		private MajorMarkets? market;

		public MajorMarkets Market
		{
			get
			{
				if (market == null)
					market = SymbolUtils.GetMarket(Symbol);

				return market.Value;
			}
		}
	}
}
