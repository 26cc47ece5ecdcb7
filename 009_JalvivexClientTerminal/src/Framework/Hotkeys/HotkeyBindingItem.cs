/*
 * Settings list entry that describes one hotkey binding: its enabled state, the events that
 * trigger it, the id of the command to run and that command's parameters. Each setter stores the
 * new value and then raises a change notification through the base class, naming the property with
 * a lambda expression. No setter compares the new value with the old one, so assigning an equal
 * value still notifies.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public class HotkeyBindingItem : SettingsBindingListMemberBase, IHotkeyBindingItem
    {
        protected HotkeyBindingEnabledState enabled;
        public virtual HotkeyBindingEnabledState Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
                this.NotifyPropertyChanged(() => this.Enabled);
            }
        }

        protected ObservableCollection<IEvent> boundEvents;
        public virtual ObservableCollection<IEvent> BoundEvents
        {
            get
            {
                return this.boundEvents;
            }
            set
            {
                // Replacing the collection raises a notification only for the property itself;
                // items added to or removed from an existing collection are reported by the
                // ObservableCollection, not by this setter.
                this.boundEvents = value;
                this.NotifyPropertyChanged(() => this.BoundEvents);
            }
        }

        protected string commandId;
        public virtual string CommandId
        {
            get
            {
                return this.commandId;
            }
            set
            {
                this.commandId = value;
                this.NotifyPropertyChanged(() => this.CommandId);
            }
        }

        protected ICommandParameters commandParameters;
        public virtual ICommandParameters CommandParameters
        {
            get
            {
                return this.commandParameters;
            }
            set
            {
                this.commandParameters = value;
                this.NotifyPropertyChanged(() => this.CommandParameters);
            }
        }
    }
}
