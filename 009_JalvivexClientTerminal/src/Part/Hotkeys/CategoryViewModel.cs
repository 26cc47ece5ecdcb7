/*
 * Builds the hotkey-editing view model for one command category, splitting its commands into
 * parameterless commands and commands that take parameters. Parameterless commands get one binding
 * row each. Commands with parameters get one row per matching entry in settings.Bindings, and a
 * sorted list of generic command view models. The two binding collections are mirrored, through
 * the dispatcher, into allBindings: parameterless rows first, then rows with parameters. Changes
 * to settings.Bindings add, remove or rebuild the rows with parameters. Binding PropertyChanged
 * events are forwarded through BindingModelPropertyChanged. Dispose detaches from
 * settings.Bindings and disposes every child view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;

using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Factory;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    /// <summary>
    /// Holds per-category state for the hotkey editor; the category caption and command list are
    /// fixed at construction, while the binding rows follow settings.Bindings.
    /// </summary>
    public class CategoryViewModel : AutoNotifyBaseClass, IDisposable
    {
        /// <summary>
        /// Cached so GetParametersDisplayForType can check any candidate type against
        /// ICommandParameters without repeating typeof.
        /// </summary>
        private static readonly Type commandParametersType = typeof(ICommandParameters);
        /// <summary>
        /// Static, so every category shares one factory when it resolves parameter display objects.
        /// </summary>
        private static readonly IObjectFactory<ICommandParametersDisplay> displayFactory = new SimpleObjectFactory<ICommandParametersDisplay>();
        /// <summary>
        /// Maps CommandId to command, but only for this category's commands that have a
        /// ParametersType; it filters which settings.Bindings changes this instance reacts to.
        /// </summary>
        private readonly Dictionary<string, IEventCommand> availableCommandWithParametersIds = new Dictionary<string, IEventCommand>();
        private readonly HotkeyManagerSettings settings;
        private readonly IHotkeyConflictService conflictService;
        private readonly DispatcherObject dispatcher;
        private readonly IEventCommand[] categoryCommands;
        private readonly string caption;
        /// <summary>
        /// Parameterless rows and rows with parameters are kept apart; allBindings is their
        /// concatenation, with parameterless rows first.
        /// </summary>
        private readonly ObservableCollection<ICommandBindingViewModel> parameterlessCommands = new ObservableCollection<ICommandBindingViewModel>();
        private readonly ObservableCollection<ICommandBindingViewModel> commandsWithParameters = new ObservableCollection<ICommandBindingViewModel>();
        private readonly ObservableCollection<ICommandBindingViewModel> allBindings = new ObservableCollection<ICommandBindingViewModel>();
        /// <summary>
        /// One view model per command with parameters, sorted ordinally by Description;
        /// AddCommandWithParametersBinding uses this order to group binding rows.
        /// </summary>
        private readonly ObservableCollection<ICommandViewModel> genericCommands = new ObservableCollection<ICommandViewModel>();

        /// <summary>
        /// Grid columns for the parameter properties of every distinct parameters type in the
        /// category, computed once in the constructor.
        /// </summary>
        private readonly DataGridColumn[] additionalColumns;

        public CategoryViewModel(KeyValuePair<ICommandCategoryInfo, IList<IEventCommand>> categoryRecord, HotkeyManagerSettings settings, IHotkeyConflictService conflictService, DispatcherObject disp)
        {
            this.settings = settings;
            this.conflictService = conflictService;
            dispatcher = disp;

            // Copies the category's command list into a private array, so later changes to the
            // caller's list do not alter this category.
            categoryCommands = new IEventCommand[categoryRecord.Value.Count];
            categoryRecord.Value.CopyTo(categoryCommands, 0);

            // Subscribed before InitBindingLists runs, so rows added during the first fill are
            // also mirrored into allBindings.
            parameterlessCommands.CollectionChanged += OnParameterlessCommandsCollectionChanged;
            commandsWithParameters.CollectionChanged += OnCommandsWithParametersCollectionChanged;

            caption = categoryRecord.Key.Caption;

            InitCommandList();
            // Must follow InitCommandList, because AddCommandWithParametersBinding places each new
            // row by walking genericCommands.
            InitBindingLists();

            // Throws InvalidOperationException from GetParametersDisplayForType if any parameters
            // type lacks a usable display, so construction fails for such a category.
            additionalColumns = GetAdditionalColumns(categoryCommands);

            // Attached last, once the lists are built; Dispose removes this handler.
            settings.Bindings.CollectionChanged += OnBindingsCollectionChanged;
        }

        /// <summary>
        /// Keeps commandsWithParameters in step with settings.Bindings; entries whose CommandId is
        /// not a command with parameters in this category are ignored.
        /// </summary>
        private void OnBindingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Added items must be the concrete HotkeyBindingItem, because the row view
                    // model is built from that type; anything else throws.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        HotkeyBindingItem hotkeyItem = e.NewItems[i] as HotkeyBindingItem;
                        if (hotkeyItem == null)
                        {
                            throw new InvalidOperationException("Something other than HotkeyBindingItem was added to the HotkeySettings.Bindings");
                        }

                        IEventCommand command;
                        // A binding for a parameterless command or for another category fails this
                        // lookup and is skipped; several bindings may share one CommandId, and
                        // each gets its own row.
                        if (availableCommandWithParametersIds.TryGetValue(hotkeyItem.CommandId, out command))
                        {
                            AddCommandWithParametersBinding(command, hotkeyItem);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removed items only need the IHotkeyBindingItem interface, since the matching
                    // row is found by Equals on its BindingItem.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        IHotkeyBindingItem binding = e.OldItems[i] as IHotkeyBindingItem;
                        if (binding == null)
                        {
                            throw new InvalidOperationException("Something other than HotkeyBindingItem was added to the HotkeySettings.Bindings");
                        }
                        IEventCommand command;
                        if (availableCommandWithParametersIds.TryGetValue(binding.CommandId, out command))
                        {
                            RemoveCommandWithParametersBinding(binding);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Each old item is paired with the new item at the same position, so both
                    // lists must start at the same index and have the same length.
                    if (e.OldStartingIndex != e.NewStartingIndex || e.NewItems.Count != e.OldItems.Count)
                    {
                        // Isn't supposed to happen?
                        throw new NotImplementedException("I didn't think it's possible.");
                    }
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        HotkeyBindingItem newBindingItem = e.NewItems[i] as HotkeyBindingItem;
                        IHotkeyBindingItem oldBindingItem = e.OldItems[i] as IHotkeyBindingItem;
                        if (oldBindingItem == null || newBindingItem == null)
                        {
                            throw new InvalidOperationException("Something other than HotkeyBindingItem was added to the HotkeySettings.Bindings");
                        }
                        IEventCommand command;
                        // The old and new items are checked separately; the replacement may move a
                        // binding into this category, out of it, or from one command to another.
                        if (availableCommandWithParametersIds.TryGetValue(oldBindingItem.CommandId, out command))
                        {
                            RemoveCommandWithParametersBinding(oldBindingItem);
                        }
                        IEventCommand newDebugCmd;
                        if (availableCommandWithParametersIds.TryGetValue(newBindingItem.CommandId, out newDebugCmd))
                        {
                            AddCommandWithParametersBinding(newDebugCmd, newBindingItem);
                        }
                    }
                    break;
                // InitBindingLists disposes and rebuilds both binding collections from the current
                // settings.Bindings.
                case NotifyCollectionChangedAction.Reset:
                    InitBindingLists();
                    break;
            }
        }

        /// <summary>
        /// Resolves the display object for a parameters type: the type must implement
        /// ICommandParameters and carry ParametersDisplayTypeAttribute (inherited ones count). The
        /// display type named by the first such attribute is then requested from the shared
        /// factory. Each failed step throws InvalidOperationException.
        /// </summary>
        public static ICommandParametersDisplay GetParametersDisplayForType(Type parametersType)
        {
            if (!commandParametersType.IsAssignableFrom(parametersType))
            {
                throw new InvalidOperationException("GetParametersDisplayForType can work only with ICommandParameters-derived types, instead it was given the " + parametersType.Name + " type");
            }
            object[] attributes = parametersType.GetCustomAttributes(typeof(ParametersDisplayTypeAttribute), true);
            if (attributes.Length == 0)
            {
                throw new InvalidOperationException("Command parameters type " + parametersType.Name + " doesn't have ParametersDisplayTypeAttribute with the display type");
            }
            ParametersDisplayTypeAttribute attr = attributes[0] as ParametersDisplayTypeAttribute;
            if (attr == null)
            {
                throw new InvalidOperationException("Asked for one type of attribute, but apparently got another one");
            }
            ICommandParametersDisplay objParamDisplay = displayFactory.Get(attr.DisplayType);
            if(objParamDisplay == null)
            {
                throw new InvalidOperationException("Couldn't get object of type " + attr.DisplayType.Name + " from factory.");
            }
            return objParamDisplay;
        }

        /// <summary>
        /// Each display adds its columns into one shared CommandParametersColumnCollection, in the
        /// order the commands first bring in their parameters types.
        /// </summary>
        private static DataGridColumn[] GetAdditionalColumns(IEventCommand[] commands)
        {
            CommandParametersColumnCollection collection = new CommandParametersColumnCollection();
            HashSet<Type> passedTypes = new HashSet<Type>();
            for (int i = 0; i < commands.Length; i++)
            {
                IEventCommand command = commands[i];
                Type parametersType = command.ParametersType;
                // If the parameters type is null or we have already included this type, skipping
                if (parametersType == null || passedTypes.Contains(parametersType))
                {
                    continue;
                }
                passedTypes.Add(parametersType);
                // Reached once per distinct non-null parameters type, so two commands sharing a
                // type add its columns only once.
                ICommandParametersDisplay display = GetParametersDisplayForType(parametersType);
                display.SetUpPropertyCollection(collection);
            }
            return collection.ToArray();
        }

        /// <summary>
        /// Rebuilds genericCommands and the id map from categoryCommands, disposing any earlier
        /// view models first so their resources are released.
        /// </summary>
        private void InitCommandList()
        {
            foreach (ICommandViewModel model in genericCommands)
            {
                model.Dispose();
            }
            genericCommands.Clear();
            availableCommandWithParametersIds.Clear();

            for (int j = 0; j < categoryCommands.Length; j++)
            {
                IEventCommand command = categoryCommands[j];
                // Parameterless commands get no generic view model and no id map entry, so
                // settings changes about them are ignored by OnBindingsCollectionChanged.
                if (command.ParametersType == null)
                {
                    continue;
                }

                // Dictionary.Add throws ArgumentException if two commands in the category share a
                // CommandId with parameters.
                availableCommandWithParametersIds.Add(command.CommandId, command);

                CommandWithParametersViewModel genericBindingViewModel = new CommandWithParametersViewModel(command);

                // Insertion sort: the new model goes before the first entry whose Description
                // compares ordinally greater. With existing descriptions "Alpha", "Gamma" and new
                // "Beta", index becomes 1. An equal description lands after its twins.
                int index = genericCommands.Count;
                for (int i = 0; i < genericCommands.Count; i++)
                {
                    if (String.CompareOrdinal(genericCommands[i].Description, genericBindingViewModel.Description) > 0)
                    {
                        index = i;
                        break;
                    }
                }
                genericCommands.Insert(index, genericBindingViewModel);
            }
        }

        /// <summary>
        /// Unhooks and disposes the current rows before clearing, so old view models stop raising
        /// events. Each Clear raises Reset, which the mirror handlers use to rebuild their part of
        /// allBindings.
        /// </summary>
        private void InitBindingLists()
        {
            foreach (ICommandBindingViewModel parameterless in parameterlessCommands)
            {
                parameterless.PropertyChanged -= OnBindingPropertyChanged;
                parameterless.Dispose();
            }
            foreach (ICommandBindingViewModel commandsWithParameter in commandsWithParameters)
            {
                commandsWithParameter.PropertyChanged -= OnBindingPropertyChanged;
                commandsWithParameter.Dispose();
            }

            parameterlessCommands.Clear();
            commandsWithParameters.Clear();

            // Read by reference, not copied; the loop sees settings.Bindings as it stands when the
            // method runs.
            IList<HotkeyBindingItem> currentBindings = settings.Bindings;

            for (int j = 0; j < categoryCommands.Length; j++)
            {
                IEventCommand command = categoryCommands[j];

                if (command.ParametersType == null)
                {
                    ParameterlessBindingViewModel newBinding = new ParameterlessBindingViewModel(command, settings, conflictService, dispatcher);
                    newBinding.PropertyChanged += OnBindingPropertyChanged;
                    // Same ordinal insertion sort by Description as in InitCommandList, keeping
                    // parameterless rows alphabetical.
                    int index = parameterlessCommands.Count;
                    for (int i = 0; i < parameterlessCommands.Count; i++)
                    {
                        if (String.CompareOrdinal(parameterlessCommands[i].Description, newBinding.Description) > 0)
                        {
                            index = i;
                            break;
                        }
                    }
                    parameterlessCommands.Insert(index, newBinding);
                }
                else
                {
                    // A command with parameters gets one row per binding with its CommandId; a
                    // command with no bindings gets no row.
                    for (int i = 0; i < currentBindings.Count; i++)
                    {
                        HotkeyBindingItem binding = currentBindings[i];
                        if (binding.CommandId != command.CommandId)
                        {
                            continue;
                        }
                        AddCommandWithParametersBinding(command, binding);
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises PropertyChanged from any binding row, with the row as sender, so a listener
        /// can watch all rows of the category through one event.
        /// </summary>
        public event PropertyChangedEventHandler BindingModelPropertyChanged;

        protected virtual void OnBindingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler bindingModelPropertyChanged = BindingModelPropertyChanged;
            if (bindingModelPropertyChanged != null)
            {
                bindingModelPropertyChanged(sender, e);
            }
        }

        private void OnBindingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnBindingModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Places the new row after the last row of its own command, keeping rows grouped in
        /// genericCommands order. This relies on commandsWithParameters already being grouped that
        /// way.
        /// </summary>
        private void AddCommandWithParametersBinding(IEventCommand command, HotkeyBindingItem binding)
        {
            CommandWithParametersBindingViewModel newBinding = new CommandWithParametersBindingViewModel(command, binding, conflictService, dispatcher);
            newBinding.PropertyChanged += OnBindingPropertyChanged;
            #region Ordering them
            {
                // index walks genericCommands and endIndex walks the rows. With commands A, B, C
                // and rows A1, A2, C1, adding a B row skips A1 and A2 to endIndex 2. At C1 index
                // moves to B, which matches, so the row is inserted at 2.
                int index = 0;
                int endIndex = 0;
                while (endIndex < commandsWithParameters.Count)
                {
                    // Skip the bindings that belong to the current command
                    if (commandsWithParameters[endIndex].Command.CommandId == genericCommands[index].EventCommand.CommandId)
                    {
                        endIndex++;
                        continue;
                    }
                    // The current row is not of this command, so the target command's group ends
                    // here, or the group is empty and this is where it starts.
                    if (genericCommands[index].EventCommand.CommandId == command.CommandId)
                    {
                        commandsWithParameters.Insert(endIndex, newBinding);
                        return;
                    }
                    index++;
                }
                // Reached when every existing row belongs to commands before or equal to the
                // target, for example when the target's group is last or the list is empty.
                commandsWithParameters.Add(newBinding);
            }
            #endregion
        }

        /// <summary>
        /// Only the first row whose BindingItem equals the removed item is unhooked, disposed and
        /// removed.
        /// </summary>
        private void RemoveCommandWithParametersBinding(IHotkeyBindingItem removedBinding)
        {
            for (int i = 0; i < commandsWithParameters.Count; i++)
            {
                ICommandBindingViewModel binding = commandsWithParameters[i];
                if (!binding.BindingItem.Equals(removedBinding))
                {
                    continue;
                }
                binding.PropertyChanged -= OnBindingPropertyChanged;
                binding.Dispose();
                commandsWithParameters.RemoveAt(i);
                break;
            }
        }

        /// <summary>
        /// The mirroring is handed to ExecuteInUIThread with the stored dispatcher, so allBindings
        /// is changed through the UI thread that owns it.
        /// </summary>
        private void OnParameterlessCommandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UIControlMultithreadingUpdates.ExecuteInUIThread(dispatcher, () => MirrorParameterlessChange(e));
        }

        /// <summary>
        /// Parameterless rows occupy the front of allBindings, so their indexes map one-to-one
        /// without an offset.
        /// </summary>
        private void MirrorParameterlessChange(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        object binding = e.NewItems[i];
                        // Items are inserted consecutively from NewStartingIndex, matching their
                        // positions in parameterlessCommands.
                        allBindings.Insert(e.NewStartingIndex + i, (ICommandBindingViewModel)binding);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        allBindings.Move(e.OldStartingIndex + i, e.NewStartingIndex + i);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // Removing at the same index each time works because each removal shifts
                        // the next old item down into that slot.
                        allBindings.RemoveAt(e.OldStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        allBindings.RemoveAt(e.OldStartingIndex);
                    }
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        object binding = e.NewItems[i];
                        allBindings.Insert(e.NewStartingIndex + i, (ICommandBindingViewModel)binding);
                    }
                    break;
                // Trims items from the front until only the rows with parameters remain, then
                // reinserts the current parameterless rows at positions 0 onward. With 3 rows with
                // parameters and 8 items, 5 are removed first.
                case NotifyCollectionChangedAction.Reset:
                    while (allBindings.Count > commandsWithParameters.Count)
                    {
                        allBindings.RemoveAt(0);
                    }
                    for (int i = 0; i < parameterlessCommands.Count; i++)
                    {
                        allBindings.Insert(i, parameterlessCommands[i]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Rows with parameters follow the parameterless ones, so each index is offset by
        /// parameterlessCommands.Count. With 4 parameterless rows, an add at index 1 goes to
        /// allBindings position 5.
        /// </summary>
        private void OnCommandsWithParametersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UIControlMultithreadingUpdates.ExecuteInUIThread(dispatcher, () =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            object binding = e.NewItems[i];
                            // parameterlessCommands.Count is read when the lambda runs, so the
                            // offset reflects the parameterless count at that moment.
                            allBindings.Insert(parameterlessCommands.Count + e.NewStartingIndex + i, (ICommandBindingViewModel)binding);
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            allBindings.Move(parameterlessCommands.Count + e.OldStartingIndex + i, parameterlessCommands.Count + e.NewStartingIndex + i);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            allBindings.RemoveAt(parameterlessCommands.Count + e.OldStartingIndex);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            allBindings.RemoveAt(parameterlessCommands.Count + e.OldStartingIndex);
                        }
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            object binding = e.NewItems[i];
                            allBindings.Insert(parameterlessCommands.Count + e.NewStartingIndex + i, (ICommandBindingViewModel)binding);
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Drops everything after the parameterless block, then appends the current
                        // rows with parameters in order.
                        while (allBindings.Count > parameterlessCommands.Count)
                        {
                            allBindings.RemoveAt(parameterlessCommands.Count);
                        }
                        for (int i = 0; i < commandsWithParameters.Count; i++)
                        {
                            allBindings.Add(commandsWithParameters[i]);
                        }
                        break;
                }
            });
        }

        public ObservableCollection<ICommandBindingViewModel> AllBindings
        {
            get
            {
                return allBindings;
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }
        }

        public ObservableCollection<ICommandBindingViewModel> ParameterlessCommands
        {
            get
            {
                return parameterlessCommands;
            }
        }

        public ObservableCollection<ICommandBindingViewModel> CommandsWithParameters
        {
            get
            {
                return commandsWithParameters;
            }
        }

        /// <summary>
        /// Counts generic commands, not binding rows, so it is true even when no binding exists for
        /// any command with parameters.
        /// </summary>
        public bool HasCommandsWithParameters
        {
            get
            {
                return genericCommands.Count > 0;
            }
        }

        public ObservableCollection<ICommandViewModel> GenericCommands
        {
            get
            {
                return genericCommands;
            }
        }

        public DataGridColumn[] AdditionalColumns
        {
            get
            {
                return additionalColumns;
            }
        }

        /// <summary>
        /// Detaches from settings.Bindings first, so later settings changes cannot add rows to a
        /// disposed instance. Then every generic model and every row is disposed, with rows
        /// unhooked from OnBindingPropertyChanged.
        /// </summary>
        public virtual void Dispose()
        {
            settings.Bindings.CollectionChanged -= OnBindingsCollectionChanged;
            foreach (ICommandViewModel commandViewModel in genericCommands)
            {
                commandViewModel.Dispose();
            }
            foreach (ICommandBindingViewModel parameterlessBinding in parameterlessCommands)
            {
                parameterlessBinding.PropertyChanged -= OnBindingPropertyChanged;
                parameterlessBinding.Dispose();
            }
            foreach (ICommandBindingViewModel withParametersBinding in commandsWithParameters)
            {
                withParametersBinding.PropertyChanged -= OnBindingPropertyChanged;
                withParametersBinding.Dispose();
            }
        }
    }
}
