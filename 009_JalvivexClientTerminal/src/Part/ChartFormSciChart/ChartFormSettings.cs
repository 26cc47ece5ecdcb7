/*
 * Frontend for the chart window's settings, wrapping a ChartFormSettingsBackend. The constructor
 * creates proxy frontends for four nested sections (position row, info panel, chart and chart
 * order entry) from the backend's matching objects, through InpcRollbackProxyCreator. Setting
 * Parent links each nested section to the parent's matching section. The two panel-visibility
 * flags inherit from the parent unless the backend holds an explicit value.
 */
namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    using System;

    using Castle.Core;

    using Framework.Settings;

    using Framework.Linkage;

    using Part.ChartControlSciChart.Settings;

    using Part.ChartOrderEntryControl;
    using Part.InfoPanelControl;
    using Part.ChartControlSciChart;
    using Part.PositionRowControl;

    using Jalvivex.Config.Reader.Impl.Inpc;
    using Framework.Settings.Library;

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class ChartFormSettings :
        LinkableWindowPresenterSettings,
        IChartFormSettingsFrontend
    {
        private readonly ChartFormSettingsBackend backend;

        private IChartFormSettingsFrontend parent;

        private IPositionRowControlSettingsFrontend positionRowControlSettings;
        private IInfoPanelControlSettingsFrontend infoPanelControlSettings;
        private IChartSettingsFrontend chartSettings;
        private IChartOrderEntrySettingsFrontend chartOrderEntrySettings;

        public ChartFormSettings(ChartFormSettingsBackend backend) 
            : base(backend)
        {
            this.backend = backend;

            // A nested frontend is created only when the backend section is the matching concrete
            // backend type; otherwise the field stays null.
            var positionRowControlSettingsBackend = this.backend.PositionRowControlSettings as PositionRowControlSettingsBackend;
            if (positionRowControlSettingsBackend != null)
            {
                this.positionRowControlSettings = InpcRollbackProxyCreator.Instance.Create<PositionRowControlSettings>(positionRowControlSettingsBackend);
                // A change notification is raised for each nested section once its proxy exists.
                NotifyPropertyChanged(() => this.PositionRowControlSettings);
            }

            var infoPanelControlSettingsBackend = this.backend.InfoPanelControlSettings as InfoPanelControlSettingsBackend;
            if (infoPanelControlSettingsBackend != null)
            {
                this.infoPanelControlSettings = InpcRollbackProxyCreator.Instance.Create<InfoPanelControlSettings>(infoPanelControlSettingsBackend);
                NotifyPropertyChanged(() => this.InfoPanelControlSettings);
            }

            var chartSettingsBackend = this.backend.ChartSettings as ChartSettingsBackend;
            if (chartSettingsBackend != null)
            {
                this.chartSettings = InpcRollbackProxyCreator.Instance.Create<ChartSettings>(chartSettingsBackend);
                NotifyPropertyChanged(() => this.ChartSettings);
            }

            var chartOrderEntrySettingsBackend = this.backend.ChartOrderEntrySettings as ChartOrderEntrySettingsBackend;
            if (chartOrderEntrySettingsBackend != null)
            {
                this.chartOrderEntrySettings = InpcRollbackProxyCreator.Instance.Create<ChartOrderEntrySettings>(chartOrderEntrySettingsBackend);
                NotifyPropertyChanged(() => this.ChartOrderEntrySettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A parent that does not implement IChartFormSettingsFrontend is rejected before
                // base.Parent is set, so a failed assignment leaves the old parent in place.
                if (!(value is IChartFormSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement IChartFormSettingsFrontend interface.");
                }

                base.Parent = value;
                this.parent = value as IChartFormSettingsFrontend;

                // Each nested section gets the parent's matching section as its parent, so all
                // inheritance follows one chain.
                this.PositionRowControlSettings.Parent = this.parent.PositionRowControlSettings;
                this.InfoPanelControlSettings.Parent = this.parent.InfoPanelControlSettings;
                this.ChartSettings.Parent = this.parent.ChartSettings;
                this.ChartOrderEntrySettings.Parent = this.parent.ChartOrderEntrySettings;
            }
        }

        public virtual IPositionRowControlSettingsFrontend PositionRowControlSettings
        {
            get { return this.positionRowControlSettings; }
            set { this.positionRowControlSettings = value; }
        }

        public virtual IInfoPanelControlSettingsFrontend InfoPanelControlSettings
        {
            get { return this.infoPanelControlSettings; }
            set { this.infoPanelControlSettings = value; }
        }

        public virtual bool SettingsPanelVisible
        {
            get
            {
                // An explicit backend value wins; otherwise the parent's value is used, and with
                // no parent the result is false. For example, no stored value and a parent showing
                // the panel gives true.
                if (this.backend.SettingsPanelVisibleHasValue)
                {
                    return this.backend.SettingsPanelVisible;
                }

                return this.parent != null && this.parent.SettingsPanelVisible;
            }

            set
            {
                // Setting any value marks it as explicit, so after that the parent is no longer
                // consulted for this flag.
                this.backend.SettingsPanelVisible = value;
                this.backend.SettingsPanelVisibleHasValue = true;
            }
        }

        public virtual bool OrderPanelVisible
        {
            get
            {
                if (this.backend.OrderPanelVisibleHasValue)
                {
                    return this.backend.OrderPanelVisible;
                }

                return this.parent != null && this.parent.OrderPanelVisible;
            }

            set
            {
                // As with SettingsPanelVisible, setting the value stops inheritance from the
                // parent for this flag.
                this.backend.OrderPanelVisible = value;
                this.backend.OrderPanelVisibleHasValue = true;
            }
        }

        public virtual IChartSettingsFrontend ChartSettings
        {
            get { return this.chartSettings; }
            set { this.chartSettings = value; }
        }

        public virtual IChartOrderEntrySettingsFrontend ChartOrderEntrySettings
        {
            get { return this.chartOrderEntrySettings; }
            set { this.chartOrderEntrySettings = value; }
        }
    }
}
