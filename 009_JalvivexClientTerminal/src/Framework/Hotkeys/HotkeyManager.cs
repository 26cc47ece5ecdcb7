/*
 * Routes events raised by registered generators to commands, using the bindings held in
 * HotkeyManagerSettings. Command providers add commands under unique ids. The binding items are
 * flattened into cachedBindings, which maps each bound event to the binding entries that name it.
 * OnGeneratorEventRaised looks the raised event up there and runs the first matching command that
 * reports success. Change handlers on the bindings list, on each item's properties and on each
 * item's BoundEvents keep that map and commandToEventCache in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.Common.Utils.Extensions;
using Shtirlitz;
using IEvent = Jalvivex.ClientTerminal.Framework.Hotkeys.Events.IEvent;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys {
    [ SettingsInstallerType(typeof(HotkeyManagerSettingsInstaller)) ]
    [ SettingsInterfaceInstallerType(typeof(HotkeyManagerSettingsInterfaceInstaller)) ]
    public class HotkeyManager : IHotkeyManager, ISettingsApplier<HotkeyManagerSettings> {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Event types are scanned only here, so IEvent types in assemblies loaded later never
        /// appear in GetEventTypes. Bindings are cached before any provider registers, and each
        /// cached entry is given this manager.
        /// </summary>
        public HotkeyManager(ISettingsManager settingsManager) {
            ScanEventTypes();
            ApplySettings(settingsManager.GetSettings(GetType(), CategoryId, PersistId));
        }

        private readonly HashSet<ICommandProvider> commandProviders = new HashSet<ICommandProvider>();
        private readonly Dictionary<string, IEventCommand> commands = new Dictionary<string, IEventCommand>();
        private readonly List<IEventCommand> allCommands = new List<IEventCommand>();

        public const string HotkeyManagerPersistId = "Hotkeys";
        
        /// <summary>
        /// Registering the same provider again is ignored. A command id already taken throws, but
        /// commands enumerated before it stay registered and the provider stays in the set, so a
        /// retry with that provider returns at once.
        /// </summary>
        public void RegisterCommandProvider(ICommandProvider provider) {
            if (!commandProviders.Add(provider))
                return;

            foreach (var command in provider
                    .GetCommands()) {
                if (commands.ContainsKey(command.CommandId)) {
                    throw new InvalidOperationException(
                        $"There is already a command with id `{command.CommandId}` supplied from another provider.");
                }
                commands.Add(command.CommandId, command);
                allCommands.Add(command);
            }
        }

        private readonly HashSet<IEventGenerator> eventGenerators = new HashSet<IEventGenerator>();
        /// <summary>
        /// A second registration throws rather than subscribing twice, which would dispatch each
        /// event twice.
        /// </summary>
        public void RegisterEventGenerator(IEventGenerator generator) {
            if (!eventGenerators.Add(generator))
                throw new InvalidOperationException("You're trying to register one event generator multiple times.");
            
            generator.EventRaised += OnGeneratorEventRaised;
        }
        
        public void UnregisterEventGenerator(IEventGenerator generator) {
            if (!eventGenerators.Remove(generator))
                throw new InvalidOperationException("You're trying to unregister event generator that was not registered.");
            
            generator.EventRaised -= OnGeneratorEventRaised;
        }
        
        /// <summary>
        /// Bindings for the raised event are tried in the order they entered the cache. A binding
        /// runs only if it is enabled and has a command. It must carry parameters exactly when the
        /// command declares a ParametersType, and those parameters must be of that type. The
        /// command must also accept the event type and context. The first Execute returning true
        /// sets Handled and ends the loop; a false return moves on.
        /// </summary>
        private void OnGeneratorEventRaised(IEventGenerator sender, RaisedEventArgs args) {
            var raisedEvent = args.RaisedEvent;
            // The lookup uses IEvent's Equals and GetHashCode, so a raised event finds bindings
            // only when it compares equal to a bound event.
            if (!cachedBindings.TryGetValue(raisedEvent, out var registeredBindings)) {
                return;
            }

            for (var i = 0;  i < registeredBindings.Count; i++) {
                var binding = registeredBindings[i];
                var command = binding.Command;

                if (command == null || binding.Enabled != HotkeyBindingEnabledState.Enabled)
                    continue;

                if (command.ParametersType == null && binding.Parameters != null)
                    continue;

                if (!command.ParametersType.IsNull() && binding.Parameters == null)
                    continue;
                
                if (command.ParametersType != null && binding.Parameters != null &&
                    !command.ParametersType.IsInstanceOfType(binding.Parameters)) {
                    continue;
                }
                
                if (!command.SupportsEventType(binding.Parameters, raisedEvent.GetType()))
                    continue;

                if (!command.SupportsContext(binding.Parameters, args.Context))
                    continue;

                logger.Debug("Invoking user defined command [Id:{0}, Category:{1}]", command.CommandId, command.Category.Caption);
                if (command.Execute(binding.Parameters, args.Context)) {
                    args.Handled = true;
                    break;
                }
            }
        }
        
        /// <summary>
        /// We are sure that all events will only be added whereas never removed, so it's safe to cache types once
        /// </summary>
        private readonly HashSet<Type> eventTypes = new HashSet<Type>();

        /// <summary>
        /// Returns a copy in HashSet order, which is not defined.
        /// </summary>
        public Type[] GetEventTypes() {
            var types = new Type[eventTypes.Count];
            eventTypes.CopyTo(types);
            return types;
        }
        
        public event EventHandler NewSettings;

        protected virtual void OnNewSettings() {
            NewSettings?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads every assembly loaded in the current AppDomain. An assembly whose GetTypes throws
        /// ReflectionTypeLoadException is logged, and none of its types are added. Non-interface
        /// IEvent types are kept, abstract classes included. Types with a null
        /// AssemblyQualifiedName, such as generic parameters, are dropped.
        /// </summary>
        private void ScanEventTypes() {
            eventTypes.Clear();
            var iEventType = typeof(IEvent);
            foreach (var domainAssembly in AppDomain.CurrentDomain.GetAssemblies()) {
                Type[] t;
                
                try {
                    t = domainAssembly.GetTypes();
                } 
                catch (ReflectionTypeLoadException ex) {
                    logger.Error(ex, "Cannot scan assembly due to {0}", ex.LoaderExceptions.SafeSurroundAndJoin(", ", "[", "]"));
                    continue;
                }
                
                for (var i = 0; i < t.Length; i++) {
                    var type = t[i]; 
                    var aqName = type.AssemblyQualifiedName;
                    if (type.IsInterface || !iEventType.IsAssignableFrom(type) || aqName == null)
                        continue;
                    
                    eventTypes.Add(type);
                }
            }
        }

        /// <summary>
        /// The constructor passes this id and a null CategoryId to GetSettings, and the installer
        /// matches the same constant.
        /// </summary>
        public string PersistId => HotkeyManagerPersistId;
        public string CategoryId => null;
        ISettings ISettingsApplier.Settings => Settings;

        private HotkeyManagerSettings settings;

        /// <summary>
        /// Handlers leave the old settings before the new ones are stored, so a replaced object no
        /// longer reaches the cache. settings must be set before UpdateBindingsCache reads it; a
        /// null set or null Bindings makes that call throw. NewSettings fires last, once the cache
        /// matches.
        /// </summary>
        public void ApplySettings(HotkeyManagerSettings set) {
            if (settings != null) {
                settings.PropertyChanged -= OnSettingsPropertyChanged;
                settings.Bindings.CollectionChanged -= OnBindingsCollectionChanged;
                settings.Bindings.ListChanged -= OnBindingsListChanged;
            }
            
            settings = set;
            UpdateBindingsCache();
            settings.PropertyChanged += OnSettingsPropertyChanged;
            settings.Bindings.CollectionChanged += OnBindingsCollectionChanged;
            settings.Bindings.ListChanged += OnBindingsListChanged;
            OnNewSettings();
        }

        public HotkeyManagerSettings Settings => settings;

        /// <summary>
        /// Any other settings type makes the cast throw InvalidCastException.
        /// </summary>
        public void ApplySettings(ISettings value) {
            ApplySettings((HotkeyManagerSettings) value);
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        /// <summary>
        /// Reacts only to a property change on an existing item; adds and removals come through
        /// CollectionChanged. The cached entries still hold the item's old CommandId, parameters
        /// and Enabled, so they are found by item instead of by current values. The item is then
        /// re-added with its new values.
        /// </summary>
        private void OnBindingsListChanged(object sender, ListChangedEventArgs e) {
            if (e.PropertyDescriptor == null || e.ListChangedType != ListChangedType.ItemChanged)
                return;
            
            var binding = settings.Bindings[e.NewIndex];
            RemoveBindingItem(binding, true);
            AddBindingItem(binding);
        }

        private void OnBindingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems)
                        if (newItem is HotkeyBindingItem item)
                            AddBindingItem(item);

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is HotkeyBindingItem item)
                            RemoveBindingItem(item);

                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is HotkeyBindingItem item)
                            RemoveBindingItem(item);

                    foreach (var newItem in e.NewItems)
                        if (newItem is HotkeyBindingItem item)
                            AddBindingItem(item);

                    break;
                // Reset carries no OldItems, so the whole cache is rebuilt from settings.Bindings.
                case NotifyCollectionChangedAction.Reset:
                    UpdateBindingsCache();

                    break;
                // The cache is left as is, so dispatch order per event stays the order of adding,
                // not the list order.
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every BoundEvents handler is detached before the stores are cleared; otherwise old
        /// collections would keep calling stale closures. All five stores are cleared together so
        /// they agree.
        /// </summary>
        private void UpdateBindingsCache() {
            foreach (var kvp in listChangeEventsStore) {
                kvp.Key.CollectionChanged -= kvp.Value;
            }
            
            eventListHandlers.Clear();
            previousCollectionStore.Clear();
            listChangeEventsStore.Clear();
            commandToEventCache.Clear();
            cachedBindings.Clear();
            foreach (var setBinding in settings.Bindings)
                AddBindingItem(setBinding);
        }

        /// <summary>
        /// Example: an item bound to e1 and e2 leaves one entry for it in cachedBindings[e1] and in
        /// cachedBindings[e2], and commandToEventCache[item] = [e1, e2].
        /// </summary>
        private void AddBindingItem(HotkeyBindingItem binding) {
            for (var i = 0; i < binding.BoundEvents.Count; i++) {
                var boundEvent = binding.BoundEvents[i];
                AddBoundEvent(boundEvent, binding.CommandId, binding.CommandParameters, binding.Enabled, binding);
            }

            SubscribeForEventListChanges(binding);
        }
        
        /// <summary>
        /// The closure records which item a collection belongs to. Dictionary.Add throws
        /// ArgumentException for an item already subscribed, or for two items sharing one
        /// BoundEvents. previousCollectionStore keeps the collection the handler was attached to,
        /// even after BoundEvents is reassigned.
        /// </summary>
        private void SubscribeForEventListChanges(HotkeyBindingItem binding) {
            var handler = OnBoundEventsListChangedGenerator(binding);
            binding.BoundEvents.CollectionChanged += handler;
            eventListHandlers.Add(binding, handler);
            previousCollectionStore.Add(binding, binding.BoundEvents);
            listChangeEventsStore.Add(binding.BoundEvents, handler);
        }

        /// <summary>
        /// Each removal must follow a matching add, or this throws.
        /// </summary>
        private void UnsubscribeFromEventListChanges(HotkeyBindingItem binding) {
            if (!eventListHandlers.ContainsKey(binding))
                throw new InvalidOperationException("Removing binding item for which we're not subscribed.");
            
            var handler = eventListHandlers[binding];
            previousCollectionStore[binding].CollectionChanged -= handler;
            eventListHandlers.Remove(binding);
            previousCollectionStore.Remove(binding);
            listChangeEventsStore.Remove(binding.BoundEvents);
        }

        private readonly Dictionary<HotkeyBindingItem, NotifyCollectionChangedEventHandler> eventListHandlers =
            new Dictionary<HotkeyBindingItem, NotifyCollectionChangedEventHandler>();

        private readonly Dictionary<HotkeyBindingItem, ObservableCollection<IEvent>> previousCollectionStore =
            new Dictionary<HotkeyBindingItem, ObservableCollection<IEvent>>();
        
        private readonly Dictionary<ObservableCollection<IEvent>, NotifyCollectionChangedEventHandler> listChangeEventsStore =
            new Dictionary<ObservableCollection<IEvent>, NotifyCollectionChangedEventHandler>();
        
        private NotifyCollectionChangedEventHandler OnBoundEventsListChangedGenerator(HotkeyBindingItem binding) {
            return (sender, e) => {
                switch (e.Action) {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var newItem in e.NewItems)
                            if (newItem is IEvent item)
                                AddBoundEvent(item, binding.CommandId, binding.CommandParameters, binding.Enabled, binding);
                        
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var oldItem in e.OldItems)
                            if (oldItem is IEvent item)
                                RemoveBoundEvent(item, binding.CommandId, binding.CommandParameters, binding.Enabled, binding);
                        
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        foreach (var oldItem in e.OldItems)
                            if (oldItem is IEvent item)
                                RemoveBoundEvent(item, binding.CommandId, binding.CommandParameters, binding.Enabled, binding);

                        foreach (var newItem in e.NewItems)
                            if (newItem is IEvent item)
                                AddBoundEvent(item, binding.CommandId, binding.CommandParameters, binding.Enabled, binding);

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset gives no old items and BoundEvents already holds the new contents,
                        // so the events to drop come from commandToEventCache. That list is copied
                        // because RemoveBoundEvent shrinks it during the loop.
                        var oldEvents = GetEventsForItem(binding);
                        if (oldEvents != null)
                            for (var i = 0; i < oldEvents.Length; i++) {
                                var oldEvent = oldEvents[i];
                                RemoveBoundEvent(oldEvent, binding.CommandId, binding.CommandParameters,
                                                 binding.Enabled, binding);
                            }
                        
                        for (var i = 0; i < binding.BoundEvents.Count; i++) {
                            var boundEvent = binding.BoundEvents[i];
                            AddBoundEvent(boundEvent, binding.CommandId, binding.CommandParameters, binding.Enabled,
                                          binding);
                        }

                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        break;
                }
            };
        }
        
        /// <summary>
        /// Per item, the events cached for it in add order. An empty list is dropped, and
        /// GetEventsForItem then returns null.
        /// </summary>
        private readonly Dictionary<HotkeyBindingItem, IList<IEvent>> commandToEventCache =
            new Dictionary<HotkeyBindingItem, IList<IEvent>>();
        
        private void AddEventToItem(IEvent boundEvent, HotkeyBindingItem item) {
            if (!commandToEventCache.TryGetValue(item, out var events)) {
                events = new List<IEvent>();
                commandToEventCache.Add(item, events);
            }
            
            events.Add(boundEvent);
        }

        private bool RemoveEventFromItem(IEvent boundEvent, HotkeyBindingItem item) {
            if (!commandToEventCache.TryGetValue(item, out var events))
                return false;
            
            var removed = events.Remove(boundEvent);
            if (events.Count == 0)
                commandToEventCache.Remove(item);

            return removed;
        }

        private IEvent[] GetEventsForItem(HotkeyBindingItem item) {
            if (!commandToEventCache.TryGetValue(item, out var events))
                return null;

            var eventArray = new IEvent[events.Count];
            events.CopyTo(eventArray, 0);
            return eventArray;
        }

        private readonly Dictionary<IEvent, IList<HotkeyCachedBindingData>> cachedBindings =
            new Dictionary<IEvent, IList<HotkeyCachedBindingData>>();
        
        /// <summary>
        /// The same event added twice for one item is not merged; it gives a second cached entry.
        /// </summary>
        private void AddBoundEvent(IEvent boundEvent,
                                   string commandId,
                                   ICommandParameters commandParameters,
                                   HotkeyBindingEnabledState enabled,
                                   HotkeyBindingItem item) {
            AddEventToItem(boundEvent, item);
            var binding = new HotkeyCachedBindingData(boundEvent, commandId, this, commandParameters, enabled, item);
            if (!cachedBindings.TryGetValue(boundEvent, out var hotkeyBindings)) {
                hotkeyBindings = new List<HotkeyCachedBindingData>();
                cachedBindings.Add(boundEvent, hotkeyBindings);
            }
            
            hotkeyBindings.Add(binding);
        }
        
        /// <summary>
        /// By default, entries are found through the item's current events and values. With
        /// removeByItem, the search looks for entries whose AssociatedItem is the item and removes
        /// each hit by its own stored values. After each removal the search restarts, because the
        /// enumerated collections just changed. It stops after a pass that removes nothing.
        /// </summary>
        private void RemoveBindingItem(HotkeyBindingItem binding, bool removeByItem = false) {
            if (!removeByItem) {
                for (var i = 0; i < binding.BoundEvents.Count; i++) {
                    var boundEvent = binding.BoundEvents[i];
                    RemoveBoundEvent(boundEvent, binding.CommandId, binding.CommandParameters, binding.Enabled, binding);
                }
            }
            else {  // We're removing by item because we're removing in response to changed bindings items
                bool removed;
                do {
                    removed = false;
                    foreach (var kvp in cachedBindings) {
                        var bindings = kvp.Value;
                        for (var i = 0; i < bindings.Count; i++) {
                            var cachedBinding = bindings[i];
                            
                            if (!ReferenceEquals(cachedBinding.AssociatedItem, binding) &&
                                !cachedBinding.AssociatedItem.Equals(binding))
                                continue;
                            
                            removed = RemoveBoundEvent(kvp.Key, cachedBinding.CommandId, cachedBinding.Parameters,
                                                       cachedBinding.Enabled, binding, false);
                            
                            if (removed)
                                break;
                        }

                        if (removed)
                            break;
                    }
                } while (removed);
            }
            
            UnsubscribeFromEventListChanges(binding);
        }

        /// <summary>
        /// Removes at most one entry: the first that matches Enabled, CommandId and the same
        /// Parameters instance, or, with removeByItem, the first whose AssociatedItem equals item.
        /// An emptied list loses its key. commandToEventCache is updated even when nothing matches.
        /// </summary>
        private bool RemoveBoundEvent(IEvent boundEvent,
                                      string commandId,
                                      ICommandParameters commandParameters,
                                      HotkeyBindingEnabledState enabled,
                                      HotkeyBindingItem item,
                                      bool removeByItem = false) {
            RemoveEventFromItem(boundEvent, item);
            if (!cachedBindings.TryGetValue(boundEvent, out var cachedList))
                return false;

            for (var i = 0; i < cachedList.Count; i++) {
                var cachedEvent = cachedList[i];
                if ((!removeByItem && cachedEvent.Enabled == enabled &&
                     cachedEvent.CommandId == commandId &&
                     ReferenceEquals(cachedEvent.Parameters, commandParameters)) || (removeByItem && cachedEvent.AssociatedItem.Equals(item))) {
                    cachedList.RemoveAt(i);
                    if (cachedList.Count == 0)
                        cachedBindings.Remove(boundEvent);
                    return true;
                }
            }

            return false;
        }

        public IEventCommand this[string commandId] =>
            commands.TryGetValue(commandId, out var command) ? command : null;

        /// <summary>
        /// A new array in registration order.
        /// </summary>
        public IEventCommand[] GetCommands() => allCommands.ToArray();
        ISettingsApplier ISettingsAware.SettingsApplier => this;
        ISettingsApplier<HotkeyManagerSettings> ISettingsAware<HotkeyManagerSettings>.SettingsApplier => this;
    }
}
