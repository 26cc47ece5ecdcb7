/*
 * A hotkey editor row wraps one binding item and its command. It turns the item's Enabled,
 * BoundEvents and CommandParameters changes into property notifications, queued to the UI thread
 * through the dispatcher. It keeps one subscription on whichever event collection the item
 * currently holds, moves it when BoundEvents is replaced, and rebuilds EventViews as
 * position-based EventItemViewModel wrappers on every change. EventItemViewModel edits the owner's
 * Events by index, so its replacements and removals write straight into the binding item's
 * collection. Dispose detaches the row from the item and its list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    /// <summary>
    /// One row of the hotkey editor: a command with its binding item, the binding's events and its parameters' display.
    /// </summary>
    public abstract class CommandBindingViewModelBase : AutoNotifyBaseClass, ICommandBindingViewModel
    {
        private readonly IEventCommand command;
        private readonly IHotkeyBindingItem bindingItem;
        private readonly IHotkeyConflictService conflictService;
        /// <summary>
        /// Used only for ExecuteInUIThread, so EventViews and every notification change on the UI
        /// thread.
        /// </summary>
        private readonly DispatcherObject dispatcher;
        private readonly ICommandParametersDisplay parametersDisplay;
        private readonly ObservableCollection<EventItemViewModel> eventViews = new ObservableCollection<EventItemViewModel>();
        private ObservableCollection<IEvent> subscribedEvents;

        protected CommandBindingViewModelBase(IEventCommand command, IHotkeyBindingItem bindingItem, IHotkeyConflictService conflictService, DispatcherObject disp)
        {
            this.command = command;
            this.bindingItem = bindingItem;
            this.conflictService = conflictService;
            dispatcher = disp;
            // Parameterless commands get no display, so ParametersDisplay stays null and the
            // handlers below check for that.
            if (command.ParametersType != null)
            {
                parametersDisplay = CategoryViewModel.GetParametersDisplayForType(command.ParametersType);
                // The display starts on the item's current parameters; later replacements reach it
                // through OnBindingItemPropertyChanged.
                parametersDisplay.Parameters = bindingItem.CommandParameters;
            }

            bindingItem.PropertyChanged += OnBindingItemPropertyChanged;
            // Hooks the initial event list and queues the first fill of EventViews.
            SubscribeEvents();
        }

        public IEventCommand Command => command;

        public IHotkeyBindingItem BindingItem => bindingItem;

        public ICommandParametersDisplay ParametersDisplay => parametersDisplay;

        public bool IsParameterless => command.ParametersType == null;

        public bool RequiresParameters => command.ParametersType != null;

        public string Description => command.GetDescription(bindingItem.CommandParameters);

        public bool Enabled
        {
            // Any state other than Disabled counts as enabled, but the setter writes only Enabled
            // or Disabled, so any other state the item held is replaced on the first edit.
            get => bindingItem.Enabled != HotkeyBindingEnabledState.Disabled;
            set => bindingItem.Enabled = value ? HotkeyBindingEnabledState.Enabled : HotkeyBindingEnabledState.Disabled;
        }

        public bool CanChangeEnabled => true;

        public string WhyCantChangeEnabled => null;

        /// <summary>
        /// True when at least one bound event conflicts for this item, as the conflict service
        /// judges; false when there is no event list.
        /// </summary>
        public bool IsConflicted => Events != null && Events.Any(e => conflictService.IsConflicting(bindingItem, e));

        public ObservableCollection<IEvent> Events
        {
#pragma warning disable 612
            get => bindingItem.BoundEvents;
            set => bindingItem.BoundEvents = value;
#pragma warning restore 612
        }

        public ObservableCollection<EventItemViewModel> EventViews => eventViews;

        private void OnBindingItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IHotkeyBindingItem.Enabled):
                    RaiseOnUI(nameof(Enabled), nameof(IsConflicted));
                    break;
                case nameof(IHotkeyBindingItem.BoundEvents):
                    // A replaced list needs the subscription moved, not just a notification.
                    SubscribeEvents();
                    break;
                case nameof(IHotkeyBindingItem.CommandParameters):
                    if (parametersDisplay != null)
                        parametersDisplay.Parameters = bindingItem.CommandParameters;
                    RaiseOnUI(nameof(Description));
                    break;
            }
        }

        private void SubscribeEvents()
        {
            // Unhooks the old list first so a collection the item no longer holds stops rebuilding
            // the views.
            if (subscribedEvents != null)
                subscribedEvents.CollectionChanged -= OnEventsCollectionChanged;
            subscribedEvents = Events;
            if (subscribedEvents != null)
                subscribedEvents.CollectionChanged += OnEventsCollectionChanged;
            // Called with null arguments to force a rebuild for the new list, even if it is empty
            // or null.
            OnEventsCollectionChanged(this, null);
        }

        /// <summary>
        /// EventViews hold one view model per event, rebuilt on every change of the events.
        /// </summary>
        private void OnEventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dispatcher.ExecuteInUIThread(() =>
            {
                // Rebuilt from scratch because each view holds a fixed index: removing event 0 of
                // three leaves two events, which get fresh views with indices 0 and 1.
                eventViews.Clear();
                if (subscribedEvents != null)
                    for (int i = 0; i < subscribedEvents.Count; i++)
                        eventViews.Add(new EventItemViewModel(this, i));
                RaisePropertyChanged(nameof(Events));
                RaisePropertyChanged(nameof(IsConflicted));
            });
        }

        private void RaiseOnUI(params string[] propertyNames)
        {
            dispatcher.ExecuteInUIThread(() =>
            {
                foreach (var propertyName in propertyNames)
                    RaisePropertyChanged(propertyName);
            });
        }

        public virtual void Dispose()
        {
            // Without unhooking, the binding item and the event list keep this row reachable and
            // keep queueing rebuilds.
            bindingItem.PropertyChanged -= OnBindingItemPropertyChanged;
            if (subscribedEvents != null)
                subscribedEvents.CollectionChanged -= OnEventsCollectionChanged;
            // Null for parameterless commands.
            parametersDisplay?.Dispose();
        }
    }

    /// <summary>
    /// One event of a binding, edited in place: setting Event replaces it in the binding's events.
    /// </summary>
    public class EventItemViewModel
    {
        private readonly ICommandBindingViewModel owner;
        /// <summary>
        /// Position in the owner's Events, fixed at creation; the owner discards this object when
        /// the list changes.
        /// </summary>
        private readonly int index;

        public EventItemViewModel(ICommandBindingViewModel owner, int index)
        {
            this.owner = owner;
            this.index = index;
        }

        public IEvent Event
        {
            // An index past the end yields null instead of throwing.
            get => index < owner.Events.Count ? owner.Events[index] : null;
            set
            {
                // Null and equal values are ignored, so a two-way binding pushing back the same
                // event causes no Replace and thus no rebuild.
                if (value != null && index < owner.Events.Count && !Equals(owner.Events[index], value))
                    owner.Events[index] = value;
            }
        }

        public void Remove()
        {
            // The removal raises CollectionChanged, and the owner's rebuild drops this view model.
            if (index < owner.Events.Count)
                owner.Events.RemoveAt(index);
        }
    }
}
