/*
 * Exposes one writable MajorMarkets value that names the supported market.
 */
using Jalvivex.Config.Enums;
namespace Jalvivex.Config.Reader.Properties
{
    public interface ISupportedMarketConfig
    {
        MajorMarkets SupportedMarket { get; set; }
    }
}
