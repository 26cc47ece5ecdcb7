/*
 * Central hotkey service. It takes command providers and event generators by registration and is
 * itself a command provider. It lists the event types it knows, is aware of its settings, and
 * exposes a NewSettings event.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using System;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public interface IHotkeyManager : ICommandProvider, ISettingsAware<HotkeyManagerSettings>
    {
        void RegisterCommandProvider(ICommandProvider provider);
        /// <summary>
        /// Generators can be unregistered as well as registered, so each registration has a
        /// matching way to be undone.
        /// </summary>
        void RegisterEventGenerator(IEventGenerator generator);
        void UnregisterEventGenerator(IEventGenerator generator);

        Type[] GetEventTypes();

        event EventHandler NewSettings;
    }
}
