/*
 * A placeholder binding item becomes real on first use. Until it is enabled or its event list
 * changes, it exists only in the editor. The first such change creates a HotkeyBindingItem that
 * shares the same event collection and adds it to the settings. After that, Enabled reads and
 * writes go to the real item, and the real item's Enabled notifications are raised again here.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    /// <summary>
    /// Stands for the binding of a parameterless command that the settings don't hold: once it is enabled or
    /// gets an event, a real binding with the same events joins the settings and later changes go to it.
    /// </summary>
    public class ShadowHotkeyBindingItem : HotkeyBindingItem, IDisposable
    {
        private readonly HotkeyManagerSettings settings;
        private HotkeyBindingItem realItem;

        public ShadowHotkeyBindingItem(IEventCommand command, HotkeyManagerSettings settings)
        {
            this.settings = settings;
            commandId = command.CommandId;
            // This collection is handed to the real item, so events added after promotion land in
            // the settings too.
            boundEvents = new ObservableCollection<IEvent>();
            boundEvents.CollectionChanged += OnBoundEventsChanged;
        }

        public override HotkeyBindingEnabledState Enabled
        {
            get => realItem != null ? realItem.Enabled : enabled;
            set
            {
                if (realItem != null)
                {
                    realItem.Enabled = value;
                    return;
                }

                // Stored locally first, so the real item created next starts with this value.
                base.Enabled = value;
                // Any assignment promotes the shadow, even of Disabled.
                AddToSettings();
            }
        }

        private void OnBoundEventsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the list promotes the shadow, whether an add, a remove or a replace.
            AddToSettings();
        }

        private void AddToSettings()
        {
            // Promotion happens once; without this guard each change would add another binding to
            // the settings.
            if (realItem != null)
                return;

            realItem = new HotkeyBindingItem
            {
#pragma warning disable 612
                BoundEvents = boundEvents,
#pragma warning restore 612
                CommandId = commandId,
                CommandParameters = null,
                Enabled = enabled,
            };
            realItem.PropertyChanged += OnRealItemPropertyChanged;
            settings.Bindings.Add(realItem);
        }

        private void OnRealItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The real item's property has the same name, so its changes are raised here again for
            // views bound to the shadow.
            if (e.PropertyName == nameof(Enabled))
                NotifyPropertyChanged(() => Enabled);
        }

        public void Dispose()
        {
            boundEvents.CollectionChanged -= OnBoundEventsChanged;
            // The real item stays in the settings; only the handlers are removed.
            if (realItem != null)
                realItem.PropertyChanged -= OnRealItemPropertyChanged;
        }
    }
}
