/*
 * Backend bid/ask settings that add a ShowLotPricesHasValue flag beside ShowLotPrices.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public interface IBidAskControlSettingsBackend : ISettingsBackend, IBidAskControlSettings
    {
        bool ShowLotPricesHasValue { get; set; }
    }
}
