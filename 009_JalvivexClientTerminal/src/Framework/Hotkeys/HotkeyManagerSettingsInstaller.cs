/*
 * Supplies hardcoded defaults: for HotkeyManager's persist id, a backend holding the default
 * bindings and flagged as having them, wrapped as settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using System;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public class HotkeyManagerSettingsInstaller : ISettingsInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            switch (persistId)
            {
                case HotkeyManager.HotkeyManagerPersistId:
                    var backend = new HotkeyManagerSettingsBackend()
                    {
                        BindingsHasValue = true,
                        PersistId = persistId,
                    };

                    return SettingsWrapper.WrapBackend(backend);
            }
            // Any other persist id gets null; windowType is unused.
            return null;
        }
    }
}
