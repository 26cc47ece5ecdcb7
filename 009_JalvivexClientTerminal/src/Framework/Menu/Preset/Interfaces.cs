/*
 * Presets are menu entries, and window presets also carry a presenter type and parameters. An
 * installer is given the window manager and then fills a container with the presets for a window
 * type.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Factory;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Framework.Menu.Preset {
    public interface IWindowPreset : IMenuPreset {
        Dictionary<string, object> Parameters { get; set; }
        System.Type PresenterType { get; set; }
    }

    public interface IPresetContainer {
        /// <summary>
        /// Add returns the container, so calls can be chained.
        /// </summary>
        IPresetContainer Add(params IMenuPreset[] presets);
        IList<IMenuPreset> Presets { get; }
    }

    public interface IPresetInstaller {
        void SetWindowManager(IWindowManager windowManager);
        void InstallPresets(System.Type windowType, IPresetContainer container);
    }

    /// <summary>
    /// Makes the preset installer of a given type.
    /// </summary>
    public interface IPresetInstallerProvider : IObjectFactory<IPresetInstaller> {
    }
}
