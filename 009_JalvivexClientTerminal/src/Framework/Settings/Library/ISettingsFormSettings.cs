namespace Jalvivex.ClientTerminal.Framework.Settings.Library {
    /// <summary>
    /// Settings of the settings window: only those of a window presenter.
    /// </summary>
    public interface ISettingsFormSettingsBackend : IWindowPresenterSettingsBackend {
    }

    public interface ISettingsFormSettingsFrontend : IWindowPresenterSettingsFrontend {
    }
}
