/*
 * One hotkey binding as stored in settings. It holds the events bound to it, the id of the command
 * to run, that command's parameters, and a state that can be disabled, conflicted or enabled. It
 * can sit in settings binding lists and raises change notices.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public interface IHotkeyBindingItem : ISettingsBindingListMember, ISettingsBackend, ISavable, INotifyPropertyChanged
    {
        HotkeyBindingEnabledState Enabled { get; set; }
        /// <summary>
        /// An observable collection, so one binding can hold several events and watchers see each
        /// one added or removed.
        /// </summary>
        ObservableCollection<IEvent> BoundEvents { get; set; }

        string CommandId { get; set; }
        ICommandParameters CommandParameters { get; set; }
    }
}
