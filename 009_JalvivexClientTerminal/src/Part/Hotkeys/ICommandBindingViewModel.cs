/*
 * Contract for the view model of one hotkey binding, which ties an event command to the input
 * events that trigger it. It raises property change notifications and must be disposed when no
 * longer used.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public interface ICommandBindingViewModel : INotifyPropertyChanged, IDisposable
    {
        bool Enabled { get; set; }
        bool CanChangeEnabled { get; }
        /// <summary>
        /// Goes with CanChangeEnabled and holds the text for the case where Enabled can't be
        /// changed.
        /// </summary>
        string WhyCantChangeEnabled { get; }
        bool IsConflicted { get; }
        bool IsParameterless { get; }
        bool RequiresParameters { get; }
        /// <summary>
        /// Events can be replaced as a whole collection, while EventViews is get-only.
        /// </summary>
        ObservableCollection<IEvent> Events { get; set; }
        ObservableCollection<EventItemViewModel> EventViews { get; }
        string Description { get; }
        IEventCommand Command { get; }
        IHotkeyBindingItem BindingItem { get; }
        ICommandParametersDisplay ParametersDisplay { get; }
    }
}
