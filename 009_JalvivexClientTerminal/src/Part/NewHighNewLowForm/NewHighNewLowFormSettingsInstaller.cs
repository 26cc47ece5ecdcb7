/*
 * Supplies the hardcoded default settings for a new-high/new-low window: a backend carrying the
 * given persist id, control settings with an empty grid settings backend, and the default window
 * position, wrapped through WrapBackend before being returned. The windowType argument is not
 * used.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    public class NewHighNewLowFormSettingsInstaller : ISettingsInstaller
    {
        #region Implementation of ISettingsInstaller

        public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
        {
            return new NewHighNewLowFormSettingsBackend
                       {
                           PersistId = persistId,
                           ControlSettings = new NewHighNewLowControlSettingsBackend
                           {
                               GridSettings = new DataGridSettingsBackend(),
                           },
                           WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                       }.WrapBackend();
        }

        #endregion
    }
}
