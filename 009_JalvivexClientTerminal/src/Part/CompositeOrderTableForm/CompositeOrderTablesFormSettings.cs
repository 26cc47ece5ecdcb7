/*
 * Keeps the composite window's settings in two layers. A backend stores raw values, each paired
 * with a HasValue flag. An abstract frontend reads the backend value when its flag is set,
 * otherwise asks a parent frontend, and otherwise returns a fixed default. Writing through the
 * frontend stores the value and sets its flag, so that value stops inheriting. The frontend also
 * wraps each grid's backend in a rollback-aware proxy, and when a parent is assigned it chains
 * each grid's settings to the parent's matching grid settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ExecutionsControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;
using Jalvivex.Config.Reader.Impl.Inpc;


namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    /// <summary>
    /// Plain storage side of the pair; the attribute names the frontend type that reads it.
    /// </summary>
    [FrontendSettingsType(typeof(CompositeOrderTablesFormSettings))]
    public class CompositeOrderTablesFormSettingsBackend : WindowPresenterSettingsBackend, ICompositeOrderTablesFormSettingsBackend
    {
        /// <summary>
        /// Each grid backend starts as a default concrete instance, which the frontend constructor
        /// needs in order to wrap it.
        /// </summary>
        protected IOrdersControlSettingsBackend allOrdersGridsSettings = new OrdersControlSettingsBackend();
        protected IOrdersControlSettingsBackend openOrdersGridsSettings = new OrdersControlSettingsBackend();
        protected IExecutionsControlSettingsBackend executionsGridSettings = new ExecutionsControlSettingsBackend();

        protected CompositeOrdersType openTab;
        /// <summary>
        /// Starts empty, but the frontend only uses it once FilterHasValue is true.
        /// </summary>
        protected string filter = string.Empty;
        protected bool showFilter;

        public IOrdersControlSettingsBackend AllOrdersGridsSettings
        {
            get
            {
                
                return allOrdersGridsSettings;
            }
            set
            {
                
                allOrdersGridsSettings = value;
            }
        }

        public IOrdersControlSettingsBackend OpenOrdersGridsSettings
        {
            get
            {
                
                return openOrdersGridsSettings;
            }
            set
            {
                
                openOrdersGridsSettings = value;
            }
        }

        public IExecutionsControlSettingsBackend ExecutionsGridSettings
        {
            get
            {
                
                return executionsGridSettings;
            }
            set
            {
                
                executionsGridSettings = value;
            }
        }

        public CompositeOrdersType OpenTab
        {
            get
            {
                return openTab;
            }
            set
            {
                openTab = value;
            }
        }

        /// <summary>
        /// Set by the frontend's OpenTab setter; while false, the stored OpenTab is ignored and the
        /// value is inherited.
        /// </summary>
        public bool OpenTabHasValue
        {
            get;
            set;
        }

        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
            }
        }

        /// <summary>
        /// Same role for Filter: false means the frontend falls back to the parent's filter, then
        /// to an empty string.
        /// </summary>
        public bool FilterHasValue
        {
            get;
            set;
        }

        public bool ShowFilter
        {
            get
            {
                return showFilter;
            }
            set
            {
                showFilter = value;
            }
        }

        /// <summary>
        /// Same role for ShowFilter, whose final fallback is false.
        /// </summary>
        public bool ShowFilterHasValue
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Abstract with virtual properties, so the named interceptor can wrap property access on
    /// instances.
    /// </summary>
    [Castle.Core.Interceptor(typeof (InpcRollbackInterceptor))]
    public abstract class CompositeOrderTablesFormSettings : WindowPresenterSettings, ICompositeOrderTablesFormSettingsFrontend
    {
        /// <summary>
        /// Holds the actual values and HasValue flags that the OpenTab, Filter and ShowFilter
        /// properties below read and write.
        /// </summary>
        private readonly CompositeOrderTablesFormSettingsBackend backend;

        /// <summary>
        /// Typed copy of base.Parent used for fallback reads; null until Parent is assigned.
        /// </summary>
        private ICompositeOrderTablesFormSettingsFrontend parent;

        public CompositeOrderTablesFormSettings(CompositeOrderTablesFormSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;

            {
                // The cast fails when the backend holds another implementation or null; the
                // frontend grid setting then stays null, and the Parent setter skips it.
                var settingsBackend = backend.AllOrdersGridsSettings as OrdersControlSettingsBackend;
                if (settingsBackend != null)
                {
                    allOrdersGridsSettings = InpcRollbackProxyCreator.Instance.Create<OrdersControlSettings>(settingsBackend);
                    // Raised for the freshly created proxy; the other two blocks repeat this
                    // pattern for the open-orders and executions grids.
                    NotifyPropertyChanged(() => AllOrdersGridsSettings);
                }
            }

            {
                var settingsBackend = backend.OpenOrdersGridsSettings as OrdersControlSettingsBackend;
                if (settingsBackend != null)
                {
                    openOrdersGridsSettings = InpcRollbackProxyCreator.Instance.Create<OrdersControlSettings>(settingsBackend);
                    NotifyPropertyChanged(() => OpenOrdersGridsSettings);
                }
            }
            
            {
                var settingsBackend = backend.ExecutionsGridSettings as ExecutionsControlSettingsBackend;
                if (settingsBackend != null)
                {
                    executionsGridSettings = InpcRollbackProxyCreator.Instance.Create<ExecutionsControlSettings>(settingsBackend);
                    NotifyPropertyChanged(() => ExecutionsGridSettings);
                }
            }
        }

        public override ISettings Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // Any other value, null included, throws before base.Parent changes, so the
                // existing parent chain stays as it was.
                if (!(value is ICompositeOrderTablesFormSettingsFrontend))
                {
                    throw new System.InvalidOperationException("Parent for " + GetType().Name + " must implement ICompositeOrderTablesFormSettingsFrontend interface.");
                }
                
                base.Parent = value;

                // Cached after the base assignment so the property getters can fall back without
                // casting each time.
                parent = value as ICompositeOrderTablesFormSettingsFrontend;

                // Chains each grid's settings to the parent's matching grid settings, so column
                // layouts inherit too. Grid settings that failed to be created in the constructor
                // are skipped.
                if (AllOrdersGridsSettings != null) AllOrdersGridsSettings.Parent = parent.AllOrdersGridsSettings;
                if (OpenOrdersGridsSettings != null) OpenOrdersGridsSettings.Parent = parent.OpenOrdersGridsSettings;
                if (ExecutionsGridSettings != null) ExecutionsGridSettings.Parent = parent.ExecutionsGridSettings;
            }
        }

        
        private IOrdersControlSettingsFrontend allOrdersGridsSettings;
        public virtual IOrdersControlSettingsFrontend AllOrdersGridsSettings
        {
            get
            {
                
                return allOrdersGridsSettings;
            }
            set
            {
                
                allOrdersGridsSettings = value;
            }
        }

        private IOrdersControlSettingsFrontend openOrdersGridsSettings;
        public virtual IOrdersControlSettingsFrontend OpenOrdersGridsSettings
        {
            get
            {
                
                return openOrdersGridsSettings;
            }
            set
            {
                
                openOrdersGridsSettings = value;
            }
        }

        private IExecutionsControlSettingsFrontend executionsGridSettings;
        public virtual IExecutionsControlSettingsFrontend ExecutionsGridSettings
        {
            get
            {
                
                return executionsGridSettings;
            }
            set
            {
                
                executionsGridSettings = value;
            }
        }

        /// <summary>
        /// Resolution order is own flagged value, then the parent's, then AllOrders. Example: no
        /// local value and no parent gives AllOrders; a parent set to another tab passes that tab
        /// through.
        /// </summary>
        public virtual CompositeOrdersType OpenTab
        {
            get
            {
                if (backend.OpenTabHasValue)
                {
                    return backend.OpenTab;
                }

                if (parent != null)
                {
                    return parent.OpenTab;
                }

                return CompositeOrdersType.AllOrders;
            }
            set
            {
                backend.OpenTab = value;
                // Setting the flag here is what stops inheritance; nothing in this class clears it
                // again.
                backend.OpenTabHasValue = true;
            }
        }

        /// <summary>
        /// Example: FilterHasValue false and parent Filter "IBM" return "IBM"; after Filter = ""
        /// the flag is true and "" is returned, so an explicit empty filter blocks the parent's
        /// value.
        /// </summary>
        public virtual string Filter
        {
            get
            {
                if (backend.FilterHasValue)
                {
                    return backend.Filter;
                }

                if (parent != null)
                {
                    return parent.Filter;
                }

                return string.Empty;
            }
            set
            {
                backend.Filter = value;
                backend.FilterHasValue = true;
            }
        }
        
        public virtual bool ShowFilter
        {
            get
            {
                if (backend.ShowFilterHasValue)
                {
                    return backend.ShowFilter;
                }

                if (parent != null)
                {
                    return parent.ShowFilter;
                }

                // Default when the value is neither set locally nor available from a parent.
                return false;
            }
            set
            {
                backend.ShowFilter = value;
                backend.ShowFilterHasValue = true;
            }
        }
    }
}
