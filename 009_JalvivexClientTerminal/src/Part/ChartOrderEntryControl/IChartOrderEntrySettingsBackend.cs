/*
 * Storage-side order entry settings, which pair the confirmation-window setting with its HasValue
 * flag.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    public interface IChartOrderEntrySettingsBackend : IChartOrderEntrySettings, ISettingsBackend
    {
        bool ShowConfirmationWindowHasValue { get; set; }
    }
}
