/*
 * Holds the state that every layer of one chart panel shares: the UI dispatcher, the panel and
 * chart settings, the mouse interaction mode and a disposing flag. Instances come from Create,
 * which asks AutoNotifyPropertyChangedProxyCreator for a proxy of this abstract class. The
 * class-level interceptor attribute and the virtual properties are what that proxy hooks to raise
 * change notifications on assignment. IsDisposing is neither virtual nor settable, so SetDisposing
 * raises its notification itself.
 */
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    /// <summary>
    /// Contains all the information common for all layers within a panel
    /// </summary>
    [Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class PanelLayerContext : AutoNotifyBaseClass, IPanelLayerContext
    {
        /// <summary>
        /// Readonly and exposed only through Dispatcher, unlike the two settings fields, which the
        /// virtual setters can replace.
        /// </summary>
        private readonly IDispatcherProvider dispatcher;

        private IPanelSettings panelSettings;

        private IChartSettingsFrontend chartSettings;

        private bool isDisposing;

        #region Construction

        /// <summary>
        /// Creates an instance of PanelLayerContext
        /// </summary>
        protected PanelLayerContext(IDispatcherProvider dispatcher, IPanelSettings panelSettings, IChartSettingsFrontend chartSettings)
        {
            this.dispatcher = dispatcher;
            this.panelSettings = panelSettings;
            this.chartSettings = chartSettings;
        }

        /// <summary>
        /// Creates a property change notifying instance of PanelLayerContext
        /// </summary>
        public static PanelLayerContext Create(IDispatcherProvider uiDispatcher, IPanelSettings panelSettings, IChartSettingsFrontend chartSettings)
        {
            // The arguments match the protected constructor in order; because the type is
            // abstract, a generated subclass is the only way to build one.
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<PanelLayerContext>(uiDispatcher, panelSettings, chartSettings);
        }

        #endregion

        #region Settings

        public virtual IPanelSettings PanelSettings
        {
            get { return panelSettings; }
            set { panelSettings = value; }
        }

        public virtual IChartSettingsFrontend ChartSettings
        {
            get { return chartSettings; }
            set { chartSettings = value; }
        }

        #endregion

        #region Interaction behavior

        public virtual ChartMouseInteractionMode MouseInteractionMode { get; set; }

        #endregion

        #region Disposing

        public bool IsDisposing
        {
            get { return isDisposing; }
        }

        /// <summary>
        /// The flag is one-way: nothing in the class resets it, so once set it stays true for the
        /// life of the context.
        /// </summary>
        public void SetDisposing()
        {
            isDisposing = true;
            RaisePropertyChanged(() => IsDisposing);
        }

        #endregion

        public IDispatcherProvider Dispatcher
        {
            get
            {
                return dispatcher;
            }
        }
    }
}
