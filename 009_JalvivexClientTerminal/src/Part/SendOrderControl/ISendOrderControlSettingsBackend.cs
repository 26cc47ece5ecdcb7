/*
 * Adds a bool HasValue flag for each of the six base options, each named after the option it pairs
 * with; keep that pairing when adding an option.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    /// <summary>
    /// Объект доступа к несохраненным настройкам панели создания ордера.
    /// </summary>
    public interface ISendOrderControlSettingsBackend : ISendOrderControlSettings, ISettingsBackend
    {
        bool HeaderDisplayTypeHasValue { get; set; }
        bool UsShowSharesQuantityFieldsHasValue { get; set; }
        bool UtexShowSharesQuantityFieldsHasValue { get; set; }
        bool NumPudMultiplierHasValue { get; set; }
        bool UsDefaultDestinationHasValue { get; set; }
        bool ShowLotPriceHasValue { get; set; }
    }
}
