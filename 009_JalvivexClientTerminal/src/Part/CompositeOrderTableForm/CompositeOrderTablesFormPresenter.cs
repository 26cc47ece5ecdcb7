/*
 * Shows three grids in one window (active orders, all orders and executions) and keeps them on one
 * shared text filter. The constructor builds a child presenter on each of the view's three
 * controls, passing them the same services. Whenever the settings applier delivers a settings
 * object, ApplySettings hands each grid its own sub-settings and the whole object to the view. It
 * then moves its PropertyChanged subscription to the new object, pushes the filter to all three
 * grids and raises CaptionChanged. A filter passed as a creation parameter overrides the filter in
 * the first settings applied, and is then dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.Common.Utils;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ExecutionsControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Part.ReplaceOrderForm;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.Common.Data.Generic;
using Castle.Core;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;

using static Jalvivex.ClientTerminal.Framework.Strings;


namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    // Назначение формы - объединить статус ордеров, статус сделок, и последние сделки
    [MenuWindow(AllowCreation = true, GroupCaption = "T(Orders & _Executions)", MenuName = "T(_Windows)", MenuPosition = 3, GroupPosition = 8, ShowCreated = false, PresetInstaller = typeof(CompositeOrderTablesFormPresetInstaller), AutomationId = "NewOrdersExecutionsMenuItem")]
    [SettingsInstallerType(typeof (CompositeOrderTablesFormSettingsInstaller))]
    [SettingsInterfaceInstallerType(typeof (CompositeOrderTablesFormSettingsInstaller))]
    public class CompositeOrderTablesFormPresenter
        : ManagedPresenterBase,
          ICompositeOrderTablesFormObserver,
          IMenuWindow,
          IMenuAware,
          ISettingsAwareWindow<CompositeOrderTablesFormSettings>
    {
        /// <summary>
        /// Calls ApplySettings on every settings application; its Settings property is what
        /// PushFilterToControls and Caption read.
        /// </summary>
        private readonly SimpleSettingsApplier<CompositeOrderTablesFormSettings> settingsApplier;
        private readonly ICompositeOrderTablesFormView view;
        private readonly OrderTableControlPresenter openOrdersControlPresenter;
        private readonly OrderTableControlPresenter allOrdersControlPresenter;
        private readonly ExecutionsControlPresenter executionsControlPresenter;

        public const string CompositeOrdersCategoryId = "AllOrdersAndExecutions";
        public const string CompositeOrdersPersistentId = "OrdersAndExecutionsForm";

        public const string FilterParameterKey = "Filter";
        /// <summary>
        /// Filter taken from the creation parameters, held until the first ApplySettings copies it
        /// into the settings; null when no parameter was given and after that first copy.
        /// </summary>
        private string preSettingsFilter;

        /// <summary>
        /// Fallback persist id used by PersistId while no settings exist; fixed for the life of
        /// this instance.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();

        #region Init

        public CompositeOrderTablesFormPresenter(
            Part.CompositeOrderTableForm.ICompositeOrderTablesFormView view,
            IHotkeyManager hotkeyManager,
            ILevel1PushProvider level1Provider,
            ICurrentUserService currentUserService,
            ILinkableExecutionQueryService executionQueryService,
            IExecutionCommandService executionCommandService,
            ReplaceOrderFormService replaceService,
            IResetExecutionService resetExecutionService,
            IExecutionServiceRouter executionServiceRouter,
            ITradeStateProvider tradeStateProvider,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            INativeAccountIdProvider nativeAccountIdProvider,
            ITickerInfoProvider tickerInfoProvider,
            Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager)
        {
            this.view = view;
            // Managers get the link "*", everyone else their own login; this is set before the
            // child presenters are built, and all three receive this same query service instance.
            executionQueryService.Link = currentUserService.IsManagerOrFailSync() ? "*" : currentUserService.GetLoginOrFailSync();
            settingsApplier = new SimpleSettingsApplier<CompositeOrderTablesFormSettings>(ApplySettings);

            // Null when the parameters carry no "Filter" entry, which leaves the stored settings
            // filter in force.
            preSettingsFilter = GetParameter<string>(FilterParameterKey, null);


            executionsControlPresenter = new ExecutionsControlPresenter(view.GetExecutionsControl(), level1Provider, executionQueryService, resetExecutionService, traderParametersProvider, currentUserService, nativeAccountIdProvider);
            // Registered with the base presenter, like the two order tables below.
            AddDisposablePresenter(executionsControlPresenter);

            // Both order tables share every service and differ only in their view control and
            // mode: ActiveOrders here, AllOrders below.
            openOrdersControlPresenter = new OrderTableControlPresenter(view.GetOpenOrdersControl(), OrderTableMode.ActiveOrders, level1Provider, currentUserService, executionQueryService,
                executionCommandService, replaceService, resetExecutionService, executionServiceRouter, tradeStateProvider,
                traderParametersProvider, nativeAccountIdProvider, tickerInfoProvider);
            AddDisposablePresenter(openOrdersControlPresenter);

            allOrdersControlPresenter = new OrderTableControlPresenter(view.GetAllOrdersControl(), OrderTableMode.AllOrders, level1Provider, currentUserService, executionQueryService,
                executionCommandService, replaceService, resetExecutionService, executionServiceRouter, tradeStateProvider,
                traderParametersProvider, nativeAccountIdProvider, tickerInfoProvider);
            AddDisposablePresenter(allOrdersControlPresenter);
        }

        #endregion // Init



        #region Settings
        private void ApplySettings(CompositeOrderTablesFormSettings oldSettings, CompositeOrderTablesFormSettings newSettings)
        {
            // A filter supplied at creation wins once: it is written into the incoming settings,
            // forgotten, and the window parameters are replaced through ChangeParameters(null), so
            // later applications keep the stored filter.
            if (preSettingsFilter != null)
            {
                // The subscription is only added further down, so this write does not trigger
                // OnSettingsPropertyChanged from this object; ProcessSettings at the end pushes it
                // anyway.
                newSettings.Filter = preSettingsFilter;
                preSettingsFilter = null;
                ChangeParameters(null);
            }

            // Each grid presenter gets only its own part of the settings; the filter is pushed
            // separately afterwards by ProcessSettings.
            executionsControlPresenter.ApplySettings(newSettings.ExecutionsGridSettings);
            allOrdersControlPresenter.ApplySettings(newSettings.AllOrdersGridsSettings);
            openOrdersControlPresenter.ApplySettings(newSettings.OpenOrdersGridsSettings);

            view.ApplySettings(newSettings);

            // Null on the first application; unhooking the old object stops its later Filter
            // changes from reaching the grids and caption.
            if (oldSettings != null)
            {
                oldSettings.PropertyChanged -= OnSettingsPropertyChanged;
            }

            newSettings.PropertyChanged += OnSettingsPropertyChanged;

            // Runs last, after the grids and the view have their settings. Example: a creation
            // filter "ABC" over a stored empty filter gives all three grids "ABC" and changes the
            // caption from "All" to "ABC".
            ProcessSettings();
        }

        private void ProcessSettings()
        {
            PushFilterToControls();
            RaiseCaptionChanged();
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only Filter changes are handled here; every other property name is ignored by this
            // presenter.
            if (propertyChangedEventArgs.PropertyName == Property.NameOf<CompositeOrderTablesFormSettings, string>(s => s.Filter))
            {
                ProcessSettings();
            }
        }
        #endregion // Settings

        #region Filter
        private void PushFilterToControls()
        {
            // All three grids receive the same string, read from the applier's current settings
            // rather than passed in.
            allOrdersControlPresenter.SetFilter(settingsApplier.Settings.Filter);
            openOrdersControlPresenter.SetFilter(settingsApplier.Settings.Filter);
            executionsControlPresenter.SetFilter(settingsApplier.Settings.Filter);
        }
        #endregion // Filter


        #region IManagedPresenter
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            // Never reports a match for any parameter set.
            return false;
        }
        #endregion // IManagedPresenter

        #region IPresenter
        public override object[] Additional
        {
            get
            {
                // Exposes the view as the single extra object.
                return new object[]
                       {
                           view
                       };
            }
        }
        #endregion // IPresenter

        #region IDynamicCaptionWindow
        public override string Caption
        {
            get
            {
                // Before any settings are applied the filter counts as empty. Example: Filter
                // "MSFT" gives the caption "MSFT"; an empty or null filter gives the localized
                // "All".
                string filter = settingsApplier.Settings == null ? string.Empty : settingsApplier.Settings.Filter;
                if (!string.IsNullOrEmpty(filter))
                {
                    return filter;
                }
                return T("All");
            }
        }

        private void RaiseCaptionChanged()
        {
            // Raised after every settings application and every Filter change, so the caption
            // tracks the filter.
            EventUtil.Raise(CaptionChanged, this, new EventArgs());
        }

        public override string WindowType
        {
            get
            {
                // Fixed localized type name, independent of the filter.
                return T("Orders & Executions");
            }
        }

        public override event EventHandler CaptionChanged;
        

        #endregion // IDynamicCaptionWindow

        #region IMenuAware

        public void HandleLoaded()
        {
            view.ActivateView();
        }

        #endregion // IMenuAware

        #region ISettingsAwareWindow
        public string PersistId
        {
            get
            {
                // Uses the settings' own PersistId; when GetSettings returns null, the
                // per-instance Guid string stands in.
                var settings = this.GetSettings();
                return settings == null ? uniqueId.ToString() : settings.PersistId;
            }
        }

        public string CategoryId
        {
            get
            {
                // The same constant for every instance of this window.
                return CompositeOrdersCategoryId;
            }
        }

        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        #endregion // ISettingsAwareWindow

        #region ISettingsAware

        /// <summary>
        /// The non-generic and the typed accessor below return the same applier object.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get
            {
                return settingsApplier;
            }
        }

        public ISettingsApplier<CompositeOrderTablesFormSettings> SettingsApplier
        {
            get
            {
                return settingsApplier;
            }
        }
        #endregion // ISettingsAware
    }

    /// <summary>
    /// Registers one menu preset that opens the window type it is given.
    /// </summary>
    public class CompositeOrderTablesFormPresetInstaller : PresetInstallerBase
    {
        public override void InstallPresets(Type windowType, IPresetContainer container)
        {
            // Shown at the top level rather than in a submenu, at item position 8.
            container.Add(
                new WindowPreset(WindowManager)
                {
                    Caption = "Orders & Executions",
                    PutIntoSubmenu = false,
                    ItemPosition = 8,
                    PresenterType = windowType,
                });
        }
    }
}
