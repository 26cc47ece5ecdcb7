/*
 * Mirrors one CompositeOrderTablesFormSettings object for the orders-and-executions form and keeps
 * the two in step both ways. ApplySettings attaches the object and subscribes to its changes.
 * Setting the tab, filter or filter visibility writes the value back into it. A settings change
 * pulls the tab and ShowFilter back into the view model. The tab choice also picks which of three
 * grid settings GridSettings exposes.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;
using NLog;
using System;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class CompositeOrderTablesFormViewModel : AutoNotifyBaseClass, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        protected CompositeOrderTablesFormViewModel() { }

        /// <summary>
        /// The class is abstract, so instances come only from the proxy creator, which supplies the
        /// notifying overrides of the virtual properties.
        /// </summary>
        public static CompositeOrderTablesFormViewModel Create()
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<CompositeOrderTablesFormViewModel>();
        }

        public string Title
        {
            get { return Strings.T("Orders And Executions"); }
        }

        public virtual IDataGridSettingsFrontend GridSettings { get; set; }

        /// <summary>
        /// Cast without a range check. An index that matches no enum member falls through every
        /// case in UpdateGridSettings, so GridSettings keeps its previous value.
        /// </summary>
        public CompositeOrdersType SelectedTab => (CompositeOrdersType)SelectedTabIndex;

        /// <summary>
        /// Not virtual, so the proxy does not intercept it; OnSelectedTabChanged raises its
        /// notifications by hand. Assigning the current value still runs the whole change path.
        /// </summary>
        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                selectedTabIndex = value;
                OnSelectedTabChanged();
            }
        }

        public virtual bool ShowFilter
        {
            get => showFilter;
            set
            {
                showFilter = value;
                OnShowFilterChanged();
            }
        }

        /// <summary>
        /// Before ApplySettings the flag stays local and an error is logged. ApplySettings assigns
        /// savedSettings first, so its own assignment of ShowFilter never logs.
        /// </summary>
        private void OnShowFilterChanged()
        {
            if (savedSettings == null)
            {
                logger.Error("Saved settings can not be null!");
                return;
            }

            savedSettings.ShowFilter = ShowFilter;
        }

        public virtual string Filter
        {
            get => filter;
            set
            {
                filter = value;
                OnFilterChanged();
            }
        }

        private void OnFilterChanged()
        {
            if (savedSettings == null)
            {
                return;
            }

            savedSettings.Filter = Filter;
        }

        /// <summary>
        /// Only unsubscribes; savedSettings keeps its reference to the object.
        /// </summary>
        public virtual void Dispose()
        {
            if (savedSettings != null)
            {
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }
        }

        /// <summary>
        /// Calling this again swaps subscriptions, so handlers never stack. UpdateGridSettings runs
        /// last because UpdateTab returns early when the tab already matches. For example, on a
        /// first apply whose OpenTab casts from 0, the index is still at its default of 0, so only
        /// this final call sets GridSettings.
        /// </summary>
        public void ApplySettings(CompositeOrderTablesFormSettings settings)
        {
            if (savedSettings != null)
            {
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }

            savedSettings = settings;

            savedSettings.PropertyChanged += OnSavedSettingsPropertyChanged;

            UpdateTab();
            Filter = savedSettings.Filter;
            ShowFilter = savedSettings.ShowFilter;
            UpdateGridSettings();
        }

        private void UpdateGridSettings()
        {
            switch (savedSettings.OpenTab)
            {
                case CompositeOrdersType.AllOrders:
                    GridSettings = savedSettings.AllOrdersGridsSettings.GridSettings;
                    break;
                case CompositeOrdersType.Executions:
                    GridSettings = savedSettings.ExecutionsGridSettings.DGridSettings;
                    break;
                case CompositeOrdersType.OpenOrders:
                    GridSettings = savedSettings.OpenOrdersGridsSettings.GridSettings;
                    break;
            }

            RaisePropertyChanged(() => GridSettings);
        }

        public void UpdateTab()
        {
            var settingsTab = savedSettings.OpenTab;
            if (SelectedTab == settingsTab)
            {
                return;
            }
            SelectedTabIndex = (int)settingsTab;
        }

        private void OnSelectedTabChanged()
        {
            if (savedSettings == null)
            {
                return;
            }
            // Writing OpenTab back can raise the settings' PropertyChanged. That calls UpdateTab
            // again, which finds the tabs equal and stops, so the loop ends after one pass.
            savedSettings.OpenTab = SelectedTab;
            UpdateGridSettings();
            RaisePropertyChanged(() => SelectedTab);
            RaisePropertyChanged(() => SelectedTabIndex);
        }

        private void OnSavedSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The equality check skips a write-back when the values already agree. Any property
            // change, not only OpenTab, makes UpdateTab run.
            if (e.PropertyName == nameof(savedSettings.ShowFilter))
            {
                if (ShowFilter != savedSettings.ShowFilter)
                {
                    ShowFilter = savedSettings.ShowFilter;
                }
            }

            UpdateTab();
        }

        private CompositeOrderTablesFormSettings savedSettings;

        private int selectedTabIndex;

        private bool showFilter;
        private string filter;
    }
}
