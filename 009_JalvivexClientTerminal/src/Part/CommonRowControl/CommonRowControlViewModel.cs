/*
 * Shows one row of labelled value cells, one per model property tagged with GridPropertyAttribute,
 * in the column order and visibility held by a data grid settings object. The constructor reads
 * the attributes of TViewModel into lookup tables. Attach hooks the model's change events.
 * ApplySettings rebuilds the cells from the settings and then follows the settings collection's
 * add, remove and move events. Settings and dictionary work goes through the background resolver,
 * and changes to ItemsViewModelCollection go through the UI resolver, both from
 * ContextResolutionUtil. Detach unhooks the model and disposes the subscription and the resolver
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using Jalvivex.ClientApi.HyperDescriptor;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Utils;
using Castle.Core;
using Castle.DynamicProxy;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class CommonRowControlViewModel<TViewModel> : AutoNotifyBaseClass, ICommonRowControlViewModel, ICommonRowControlViewModelUI, ICommonRowControlViewModelBg
        where TViewModel : class, INotifyPropertyChanged
    {
        /// <summary>
        /// The class is abstract and its constructor is protected, so instances come from this
        /// proxy creator, which is given the dispatcher and both resolver interfaces.
        /// </summary>
        public static CommonRowControlViewModel<TViewModel> Create(IDispatcherProvider uiDispatcher) =>
            ContextCheckingProxyCreator.Instance.Create<CommonRowControlViewModel<TViewModel>, ICommonRowControlViewModelUI, ICommonRowControlViewModelBg>(uiDispatcher);

        static CommonRowControlViewModel()
        {
            // Runs once per closed generic type, so later TypeDescriptor.GetProperties calls for
            // TViewModel are served through this provider.
            HyperTypeDescriptionProvider.Add(typeof(TViewModel));
        }

        /// <summary>
        /// Only the UI-resolver methods below change this list. Its order follows
        /// gridSettings.ColumnSettings index for index, because adds, removes and moves use the
        /// settings' own indexes.
        /// </summary>
        private readonly ObservableCollection<LabelValueCellViewModel> itemsViewModelCollection = new ObservableCollection<LabelValueCellViewModel>();
        public ObservableCollection<LabelValueCellViewModel> ItemsViewModelCollection
        {
            get { return itemsViewModelCollection; }
        }

        protected CommonRowControlViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
        {
            // Fills uiResolver and backgroundResolver for this object; the returned handle is
            // disposed in Detach.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);

            // Built once, before any settings arrive, because every later step looks cells and
            // properties up by attribute id.
            BuildDictionariesBasedOnModel(typeof(TViewModel));
        }

        /// <summary>
        /// Must be called before ApplySettings, because building cells uses activator and filling
        /// them reads model.
        /// </summary>
        public void Attach(TViewModel level1ControlModel, IActivator activator)
        {
            this.activator = activator;
            model = level1ControlModel;
            model.PropertyChanged += OnModelPropertyChanged;
        }

        public void Detach()
        {
            // Unhooked first so that no model change reaches the cells while the rest is torn
            // down.
            model.PropertyChanged -= OnModelPropertyChanged;

            settingsSubscription.Dispose();

            contextResolverHandle.Dispose();

            model = null;
            activator = null;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Model properties without GridPropertyAttribute have no entry and are ignored.
            if (!modelPropertyToAttribute.TryGetValue(args.PropertyName, out var attribute))
                return;

            UpdateCellModelValue(attribute.Id);
        }

        private void UpdateCellModelValue(int attributeId, LabelValueCellViewModel cellModel = null)
        {
            // A caller that already holds the cell skips the lookup. Otherwise, an attributed
            // property whose column has no cell gets no update.
            if (cellModel == null && !cellModelsById.TryGetValue(attributeId, out cellModel))
                return; // not present in settings

            // Reads the current value through this id's property descriptor; the cell converts and
            // formats it when its Value is read.
            object v = modelPropertyById[attributeId]
                       .GetValue(model);

            cellModel.UpdateValue(v);
        }

        public void ApplySettings(IDataGridSettingsFrontend dataGridSettings)
        {
            // The rebuild itself runs in ApplyNewSettings, reached through the background
            // resolver.
            backgroundResolver.ApplyNewSettings(dataGridSettings);
        }

        void ICommonRowControlViewModelBg.ApplyNewSettings(IDataGridSettingsFrontend dataGridSettings)
        {
            // Disposing the old subscription first stops events from the previous settings
            // collection from touching cells during the rebuild. It is null on the first call.
            settingsSubscription?.Dispose();

            // The UI list and the id dictionary are emptied together so the re-adding starts both
            // from nothing; OnSettingsColumnAdded uses Dictionary.Add, which throws on an id that
            // is still present.
            uiResolver.ClearCellModelsCollection();

            lock (cellModelsByIdSync)
            {
                cellModelsById = new Dictionary<int, LabelValueCellViewModel>();
            }

            gridSettings = dataGridSettings;

            // Runs before any cell is built so each column has a matching attribute, which
            // OnSettingsColumnAdded indexes without checking.
            SyncColumnSettingsWithAttributes();

            // Columns are added in index order, so index i always fits into a list that already
            // holds i items.
            ProcessInitialSettingsCollection();

            // After this point, column additions and removals go through the background resolver,
            // and moves go straight to the UI resolver.
            settingsSubscription = new DelegateCollectionSubscriptionHelper<DataGridColumnSettings>(
                gridSettings.ColumnSettings,
                gridSettings.ColumnSettings,
                backgroundResolver.OnSettingsColumnAdded,
                backgroundResolver.OnSettingsColumnRemoved,
                (item, oldindex, newindex) => uiResolver.MoveCellModel(oldindex, newindex),
                false);
        }

        private void ProcessInitialSettingsCollection()
        {
            IList<DataGridColumnSettings> initialSettingsColumns = gridSettings.ColumnSettings;

            for (int i = 0; i < initialSettingsColumns.Count; i++)
            {
                backgroundResolver.OnSettingsColumnAdded(initialSettingsColumns[i], i);
            }
        }

        /// <summary>
        /// Makes ColumnSettings match the attributes: it removes columns with an unknown id,
        /// re-translates the headers of known ones, and adds the missing ones. Example: attributes
        /// 1 (Order 0), 2 and 3 (Order 5), with settings [2, 9]. Column 9 is removed, leaving [2].
        /// Attribute 1 is inserted at 0 because 1 &gt; 0, giving [1, 2]. Attribute 3 is appended
        /// because 2 is not greater than 5, giving [1, 2, 3].
        /// </summary>
        private void SyncColumnSettingsWithAttributes()
        {
            var attributesLeft = new Dictionary<int, GridPropertyAttribute>(attributesById);

            // Loops over a snapshot because unmatched columns are removed from the same collection
            // inside the loop.
            foreach (var settings in gridSettings.ColumnSettings.ToList())
            {
                if (attributesLeft.TryGetValue(settings.Id, out var attribute))
                {
                    var header = Strings.TConst(attribute.Header);
                    // Writes only when the header differs, so an unchanged header is not
                    // reassigned.
                    if (settings.Header != header)
                        settings.Header = header;
                    attributesLeft.Remove(settings.Id);
                }
                else
                {
                    gridSettings.ColumnSettings.Remove(settings);
                }
            }

            var attributes2Add = attributesLeft.Values.ToList();

            // Lower orders are inserted first, so a later Order index counts the columns already
            // placed.
            attributes2Add.Sort(GridPropertyAttribute.CompareByOrder);

            foreach (var attribute in attributes2Add)
            {
                var settings = new DataGridColumnSettings {Header = Strings.TConst(attribute.Header), Id = attribute.Id, Visible = attribute.IsVisible};

                if (gridSettings.ColumnSettings.Count() > attribute.Order)
                    gridSettings.ColumnSettings.Insert(attribute.Order, settings);
                else
                    gridSettings.ColumnSettings.Add(settings);
            }
        }

        /// <summary>
        /// Builds the cell for one settings column, publishes it in the id dictionary, and inserts
        /// it into the UI list at the same index. It then watches the column's Visible flag and
        /// fills in the current model value. attributesById throws for an id with no attribute.
        /// </summary>
        void ICommonRowControlViewModelBg.OnSettingsColumnAdded(DataGridColumnSettings settings, int index)
        {
            var cellModel = LabelValueCellViewModel.Create(attributesById[settings.Id], activator);

            // A header "Price" gives the label "Price:".
            cellModel.Label = settings.Header + ":";
            cellModel.IsVisible = settings.Visible;

            // Copy-on-write: writers serialise on the lock and swap in a complete new dictionary,
            // so a reader without the lock sees either the whole old table or the whole new one.
            lock (cellModelsByIdSync)
            {
                var dictCopy = new Dictionary<int, LabelValueCellViewModel>(cellModelsById);
                dictCopy.Add(settings.Id, cellModel);
                cellModelsById = dictCopy;
            }

            uiResolver.AddCellModel(index, cellModel);

            settings.PropertyChanged += OnDataGridColumnSettingsPropertyChanged;

            UpdateCellModelValue(settings.Id, cellModel);
        }

        void ICommonRowControlViewModelBg.OnSettingsColumnRemoved(DataGridColumnSettings item, int oldindex)
        {
            // An index of -1 makes the UI side clear the whole list.
            uiResolver.RemoveCellModel(oldindex);

            item.PropertyChanged -= OnDataGridColumnSettingsPropertyChanged;

            lock (cellModelsByIdSync)
            {
                var dictCopy = new Dictionary<int, LabelValueCellViewModel>(cellModelsById);
                dictCopy.Remove(item.Id);
                cellModelsById = dictCopy;
            }
        }

        /// <summary>
        /// Only Visible is passed on to the cell; other column property changes leave the cell as
        /// it is.
        /// </summary>
        private void OnDataGridColumnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Visible")
                return;

            var dataGridColumnSettings = (DataGridColumnSettings) sender;
            cellModelsById[dataGridColumnSettings.Id].IsVisible = dataGridColumnSettings.Visible;
        }

        void ICommonRowControlViewModelUI.AddCellModel(int index, LabelValueCellViewModel model)
        {
            ItemsViewModelCollection.Insert(index, model);
        }

        void ICommonRowControlViewModelUI.RemoveCellModel(int oldindex)
        {
            if (oldindex != -1)
            {
                ItemsViewModelCollection.RemoveAt(oldindex);
            }
            else
            {
                // Skips Clear on an empty list, since ObservableCollection raises a reset
                // notification even when nothing is removed.
                if (ItemsViewModelCollection.Count > 0)
                    ItemsViewModelCollection.Clear();
            }
        }

        void ICommonRowControlViewModelUI.ClearCellModelsCollection()
        {
            ItemsViewModelCollection.Clear();
        }

        void ICommonRowControlViewModelUI.MoveCellModel(int oldindex, int newindex)
        {
            // Removes first and then inserts, so newindex is a position in the list after the
            // removal.
            var cellModel = ItemsViewModelCollection[oldindex];
            ItemsViewModelCollection.RemoveAt(oldindex);
            ItemsViewModelCollection.Insert(newindex, cellModel);
        }

        /// <summary>
        /// Fills three tables from the attributed properties of type: name to attribute for model
        /// change events, id to descriptor for reading values, and id to attribute for building
        /// cells.
        /// </summary>
        public void BuildDictionariesBasedOnModel(Type type)
        {
            modelPropertyToAttribute = new Dictionary<string, GridPropertyAttribute>();
            modelPropertyById = new Dictionary<int, PropertyDescriptor>();
            PropertyDescriptorCollection typeProps = TypeDescriptor.GetProperties(type);

            foreach (var prop in type.GetProperties())
            {
                GridPropertyAttribute attribute = GridPropertyAttribute.GetFor(prop);
                if (attribute == null)
                    continue;

                modelPropertyToAttribute.Add(prop.Name, attribute);

                // The descriptor is taken from TypeDescriptor rather than the PropertyInfo, so
                // value reads go through the provider registered in the static constructor.
                modelPropertyById.Add(attribute.Id, typeProps[prop.Name]);
            }

            attributesById = new Dictionary<int, GridPropertyAttribute>();
            foreach (var attribute in modelPropertyToAttribute.Values)
            {
                if (attributesById.ContainsKey(attribute.Id))
                {
                    throw new InvalidOperationException("The " + type.Name + " model class has two properties (" + attribute.Header + ", " + attributesById[attribute.Id].Header + ") with the same id " +
                                                        attribute.Id);
                }

                attributesById.Add(attribute.Id, attribute);
            }
        }

        /// <summary>
        /// Set by ApplyNewSettings; its ColumnSettings supplies the order, headers and visibility
        /// of the cells.
        /// </summary>
        private IDataGridSettingsFrontend gridSettings;

        private IDisposable settingsSubscription;

        private Dictionary<int, GridPropertyAttribute> attributesById;
        private Dictionary<string, GridPropertyAttribute> modelPropertyToAttribute;
        private Dictionary<int, PropertyDescriptor> modelPropertyById;

        private readonly object cellModelsByIdSync = new object();
        /// <summary>
        /// Replaced whole on every write and never changed in place, which is what lets readers
        /// skip the lock.
        /// </summary>
        private Dictionary<int, LabelValueCellViewModel> cellModelsById = new Dictionary<int, LabelValueCellViewModel>();

        private TViewModel model;
        private IActivator activator;

        /// <summary>
        /// Resolvers returned by ContextResolutionUtil; every change to ItemsViewModelCollection
        /// goes through uiResolver.
        /// </summary>
        private readonly ICommonRowControlViewModelUI uiResolver;
        private readonly ICommonRowControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;
    }
}
