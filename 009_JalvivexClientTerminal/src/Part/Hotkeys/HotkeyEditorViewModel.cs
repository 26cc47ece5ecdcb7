/*
 * Abstract view model for the hotkey editor. The constructor fills two observable lists once. The
 * first holds the manager's event types, each with a display name. The second holds command
 * categories, built by grouping the manager's commands by their Category and ordering the groups
 * by caption. Selecting a category moves a forwarding subscription to that category's
 * binding-model change event and swaps the category's extra columns into the binding grid, so
 * BindingGrid must be assigned before SelectedCategory is. Dispose disposes every event type and
 * category view model in the lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Castle.Core;
using Jalvivex.ClientTerminal.Properties;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class HotkeyEditorViewModel: AutoNotifyBaseClass, IDisposable
    {
        private readonly IHotkeyManager hotkeyManager;
        private readonly HotkeyManagerSettings managerSettings;
        private readonly IHotkeyConflictService conflictService;
        private readonly ImageSource warningIcon;
        private readonly ImageSource infoIcon;
        /// <summary>
        /// Kept only to be handed to each CategoryViewModel built in InitCategoryList.
        /// </summary>
        private readonly DispatcherObject dispatcher;

        private readonly ObservableCollection<EventTypeViewModel> eventTypeList = new ObservableCollection<EventTypeViewModel>();
        private readonly ObservableCollection<CategoryViewModel> categories = new ObservableCollection<CategoryViewModel>();
        private ICommandBindingViewModel selectedBinding;
        private CategoryViewModel selectedCategory;

        private DataGrid bindingGrid;
        /// <summary>
        /// Number of columns the grid had when it was attached; columns at this index and beyond
        /// belong to the selected category and are replaced on every selection change.
        /// </summary>
        private int bindingGridInitialColumnCount;

        protected HotkeyEditorViewModel(IHotkeyManager hotkeyManager, HotkeyManagerSettings managerSettings, IHotkeyConflictService conflictService, ImageSource warningIcon, ImageSource infoIcon, DispatcherObject disp)
        {
            this.hotkeyManager = hotkeyManager;
            this.managerSettings = managerSettings;
            this.conflictService = conflictService;
            this.warningIcon = warningIcon;
            this.infoIcon = infoIcon;

            this.dispatcher = disp;

            // InitCategoryList reads the conflictService and dispatcher fields, so those fields
            // must be assigned before these calls run.
            InitEventTypeList(hotkeyManager.GetEventTypes());
            InitCategoryList(hotkeyManager.GetCommands(), managerSettings);
        }

        private void InitEventTypeList(Type[] types)
        {
            // Cleared first so the list holds exactly the types passed in, in their given order.
            this.eventTypeList.Clear();
            foreach (var type in types)
            {
                var name = DisplayNameHelper.GetTypeDisplayName(type);
                var eventViewModel = new EventTypeViewModel { EventType = type, Name = name };
                eventTypeList.Add(eventViewModel);
            }
        }

        private void InitCategoryList(IEventCommand[] commands, HotkeyManagerSettings managerSettings)
        {
            // Commands are grouped by using Category as a dictionary key, so two commands share a
            // group only when their Category objects compare equal.
            var commandsByCategoryMapping = new Dictionary<ICommandCategoryInfo, IList<IEventCommand>>();

            foreach (var command in commands)
            {
                IList<IEventCommand> commandsInCategory;
                if (!commandsByCategoryMapping.TryGetValue(command.Category, out commandsInCategory))
                {
                    commandsInCategory = new List<IEventCommand>();
                    commandsByCategoryMapping.Add(command.Category, commandsInCategory);
                }
                commandsInCategory.Add(command);
            }

            var categoryViewModels = new List<CategoryViewModel>();
            foreach (var commandsByCategory in commandsByCategoryMapping)
            {
                var categoryViewModel = new CategoryViewModel(commandsByCategory, managerSettings, conflictService, this.dispatcher);
                // Insertion sort by caption: the default position is the end, and the scan moves
                // it before the first existing caption that is ordinally greater; for example,
                // with "Alpha" and "Gamma" present, "Beta" stops at index 1 and the result is
                // Alpha, Beta, Gamma.
                var insertAfterIndex = categoryViewModels.Count;
                var caption = categoryViewModel.Caption;

                for (var index = 0; index < categoryViewModels.Count; index++)
                {
                    var category = categoryViewModels[index];
                    // Ordinal comparison is case-sensitive by character code, so "Zeta" sorts
                    // before "alpha". An equal caption returns 0, not greater, so a new category
                    // goes after existing ones with the same caption.
                    if (String.CompareOrdinal(category.Caption, caption) > 0)
                    {
                        insertAfterIndex = index;
                        break;
                    }
                }

                categoryViewModels.Insert(insertAfterIndex, categoryViewModel);
            }

            // The observable collection is filled only after sorting is complete, so it receives
            // the items already in order.
            categories.Clear();
            for (var index = 0; index < categoryViewModels.Count; index++)
            {
                categories.Add(categoryViewModels[index]);
            }
        }

        public virtual ObservableCollection<EventTypeViewModel> EventTypeList
        {
            get { return this.eventTypeList; }
        }

        public virtual ObservableCollection<CategoryViewModel> Categories
        {
            get { return this.categories; }
        }
        
        /// <summary>
        /// ¬ыбранна€ категори€ комманд.
        /// </summary>
        public virtual CategoryViewModel SelectedCategory
        {
            get { return this.selectedCategory; }
            set
            {
                // The handler is detached from the old category before the value is replaced, so
                // only the current category's changes are forwarded. Assigning the same category
                // again detaches and reattaches it, so it never gets a second handler.
                if (this.selectedCategory != null)
                {
                    this.selectedCategory.BindingModelPropertyChanged -= this.SelectedCategoryOnBindingModelPropertyChanged;
                }

                this.selectedCategory = value;

                if (this.selectedCategory != null)
                {
                    this.selectedCategory.BindingModelPropertyChanged += this.SelectedCategoryOnBindingModelPropertyChanged;
                }

                // This property is computed from SelectedCategory, so its change has to be raised
                // by hand.
                this.RaisePropertyChanged("SelectedCategoryHasCommandsWithParameters");

                // UpdateGridColumns reads bindingGrid with no null check, so BindingGrid must
                // already be set when a category is assigned.
                this.UpdateGridColumns(value);
            }
        }

        // относитс€ к выбранной категории - только дл€ того чтобы отловить когда происходит изменение, исход€ из команд выбранной
        // категории, и перетранслировать его.
        public event PropertyChangedEventHandler SelectedCategoryBindingModelPropertyChanged;

        protected virtual void OnSelectedCategoryBindingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handlers = this.SelectedCategoryBindingModelPropertyChanged;
            if (handlers != null)
            {
                // The original sender from the category is passed on, not this view model.
                handlers(sender, e);
            }
        }

        private void SelectedCategoryOnBindingModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.OnSelectedCategoryBindingModelPropertyChanged(sender, propertyChangedEventArgs);
        }

        private void UpdateGridColumns(CategoryViewModel newCategory)
        {
            // Removing at the fixed index repeatedly trims the extra columns; for example, with 3
            // initial columns and 5 present, index 3 is removed twice, leaving 3.
            while (this.bindingGrid.Columns.Count > this.bindingGridInitialColumnCount)
            {
                this.bindingGrid.Columns.RemoveAt(this.bindingGridInitialColumnCount);
            }

            // With no category selected, only the grid's initial columns remain.
            if (newCategory == null)
            {
                return;
            }

            foreach (var bindingGridColumn in newCategory.AdditionalColumns)
            {
                this.bindingGrid.Columns.Add(bindingGridColumn);
            }
        }

        public virtual bool SelectedCategoryHasCommandsWithParameters
        {
            // False when no category is selected.
            get { return this.SelectedCategory != null && this.SelectedCategory.HasCommandsWithParameters; }
        }

        public virtual IHotkeyManager HotkeyManager
        {
            get { return this.hotkeyManager; }
        }

        /// <summary>
        /// ¬ыбранный элемент настройки.
        /// </summary>
        public virtual ICommandBindingViewModel SelectedBinding
        {
            get { return this.selectedBinding; }
            set {
                this.selectedBinding = value;
                // IsBindingSelected is derived from selectedBinding, so its change notification is
                // raised here.
                this.RaisePropertyChanged("IsBindingSelected");
            }
        }

        public virtual bool IsBindingSelected
        {
            get { return this.selectedBinding != null; }
        }

        public virtual HotkeyManagerSettings ManagerSettings
        {
            get { return this.managerSettings; }
        }

        public virtual ImageSource WarningIcon
        {
            get { return this.warningIcon; }
        }

        public virtual ImageSource InfoIcon
        {
            get { return this.infoIcon; }
        }

        public virtual DataGrid BindingGrid
        {
            get { return this.bindingGrid; }
            set
            {
                // Setting the grid is a one-time operation. Null is rejected, and a second
                // assignment throws.
                if (value == null)
                {
                    throw new ArgumentNullException("value");    
                }

                if (this.bindingGrid != null)
                {
                    throw new InvalidOperationException("You can set binding grid only once.");    
                }

                this.bindingGrid = value;
                // Columns present at this moment are treated as permanent and are never removed by
                // UpdateGridColumns.
                this.bindingGridInitialColumnCount = this.bindingGrid.Columns.Count;
            }
        }

        public virtual void Dispose()
        {
            foreach (var item in eventTypeList)
                item.Dispose();

            // Each category view model is disposed along with the event type entries.
            foreach (var item in categories)
                item.Dispose();
        }
    }

    /// <summary>
    /// Pairs an event type with its display name for the event type list. Its Dispose body is
    /// empty, and the parent still calls it on each item.
    /// </summary>
    public class EventTypeViewModel: IDisposable
    {
        public string Name { get; set; }
        public Type EventType { get; set; }

        public virtual void Dispose()
        {            
        }
    }
}
