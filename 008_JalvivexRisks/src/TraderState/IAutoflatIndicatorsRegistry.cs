/*
 * Gives one autoflat indicator per major market through a market-keyed indexer.
 */
namespace Jalvivex.Risks.TraderState
{
    using Jalvivex.Config.Enums;

    public interface IAutoflatIndicatorsRegistry
    {
        IAutoflatIndicator this[MajorMarkets market] { get; }
    }
}
