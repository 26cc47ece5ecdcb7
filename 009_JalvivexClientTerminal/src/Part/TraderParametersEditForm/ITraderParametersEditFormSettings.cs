using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    /// <summary>
    /// The trader parameters window keeps only the window presenter settings.
    /// </summary>
    public interface ITraderParametersEditFormSettings : IWindowPresenterSettings
    {
    }

    public interface ITraderParametersEditFormSettingsBackend : ITraderParametersEditFormSettings, IWindowPresenterSettingsBackend
    {
    }

    public interface ITraderParametersEditFormSettingsFrontend : ITraderParametersEditFormSettings, IWindowPresenterSettingsFrontend
    {
    }
}
