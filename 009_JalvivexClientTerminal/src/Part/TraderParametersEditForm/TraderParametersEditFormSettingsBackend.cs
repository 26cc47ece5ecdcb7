/*
 * Declares an empty settings backend for the trader parameters edit window; it inherits all its
 * stored window state from WindowPresenterSettingsBackend, and the attribute pairs it with
 * TraderParametersEditFormSettings as its frontend.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    [FrontendSettingsType(typeof(TraderParametersEditFormSettings))]
    public class TraderParametersEditFormSettingsBackend : WindowPresenterSettingsBackend, ITraderParametersEditFormSettingsBackend
    {
    }
}
