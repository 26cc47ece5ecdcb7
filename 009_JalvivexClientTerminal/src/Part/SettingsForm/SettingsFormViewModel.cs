/*
 * Root view model of the settings window. It owns one HotkeyTabViewModel, created through the
 * auto-notify proxy creator with the given dispatcher object. Attach looks up the
 * HotkeyManagerSettings stored under "Hotkeys" and forwards them to the tab together with the
 * services.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class SettingsFormViewModel : AutoNotifyBaseClass
    {
        public HotkeyTabViewModel HotkeyTab { get; private set; }

        public SettingsFormViewModel(DispatcherObject disp)
        {
            HotkeyTab = AutoNotifyPropertyChangedProxyCreator.Instance.Create<HotkeyTabViewModel>(disp);
        }

        public void Attach(ISettingsManager settingsManager, IHotkeyManager hotkeyManager, IHotkeyConflictService conflictService, IDestinationsProvider destinationsProvider)
        {
            // Fails with a distinct message when no settings exist and when the found settings
            // have another type, so the tab is never attached to null.
            var hotkeyManagerSettings = settingsManager.GetSettings(typeof(HotkeyManagerSettings), null, "Hotkeys");

            if (hotkeyManagerSettings == null)
                throw new InvalidOperationException("no hotkeymanager settings found");

            var hotkeysSettings = hotkeyManagerSettings as HotkeyManagerSettings;

            if (hotkeysSettings == null)
                throw new InvalidOperationException("cast settings->HotkeyManagerSettings failed");

            HotkeyTab.Attach(hotkeyManager, hotkeysSettings, conflictService, destinationsProvider);
        }
    }
}
