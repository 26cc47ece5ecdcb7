/*
 * Window position and presenter settings are split into backends and frontends. The position
 * backend pairs each of its nine fields with a HasValue flag. The presenter backend nests the
 * position backend, and the presenter frontend nests the position frontend, so each layer stays
 * consistent.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library {
    public interface IWindowPositionSettingsBackend : IWindowPositionSettings, ISettingsBackend {
        bool TopMostHasValue { get; set; }
        bool TopHasValue { get; set; }
        bool LeftHasValue { get; set; }
        bool HeightHasValue { get; set; }
        bool WidthHasValue { get; set; }
        bool StateHasValue { get; set; }
        bool VisibleHasValue { get; set; }
        bool BorderStyleHasValue { get; set; }
        bool UseDefaultPositionHasValue { get; set; }
    }

    public interface IWindowPresenterSettingsBackend : IWindowPresenterSettings, ISettingsBackend {
        IWindowPositionSettingsBackend WindowSettings { get; set; }
    }

    public interface IWindowPresenterSettingsFrontend : IWindowPresenterSettings, ISettings {
        IWindowPositionSettingsFrontend WindowSettings { get; set; }
    }
}
