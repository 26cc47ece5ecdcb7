using Jalvivex.ClientTerminal.Framework.Factory;

namespace Jalvivex.ClientTerminal.Part.Settings {
  /// <summary>
  /// Makes the settings interface installer of a given type.
  /// </summary>
  public interface ISettingsInterfaceInstallerProvider : IObjectFactory<ISettingsInterfaceInstaller> {
  }
}
