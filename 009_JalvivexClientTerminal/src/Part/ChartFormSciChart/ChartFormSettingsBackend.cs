/*
 * Stored state behind ChartFormSettings, which the FrontendSettingsType attribute names as its
 * frontend. Each nested section starts as a new default backend object. Each panel-visibility flag
 * is paired with a HasValue flag that tells the frontend whether to use the stored value or
 * inherit the parent's.
 */
namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    using Framework.Settings;

    using Framework.Linkage;

    using Part.ChartControlSciChart.Settings;
    using Part.ChartOrderEntryControl;
    using Part.InfoPanelControl;
    using Part.ChartControlSciChart;
    using Part.PositionRowControl;
    using Framework.Settings.Library;

    [FrontendSettingsType(typeof(ChartFormSettings))]
    public class ChartFormSettingsBackend : LinkableWindowPresenterSettingsBackend, IChartFormSettingsBackend
    {
        /// <summary>
        /// The frontend builds its proxy only when this section is a
        /// PositionRowControlSettingsBackend, as it is by default.
        /// </summary>
        protected IPositionRowControlSettingsBackend positionRowControlSettings = new PositionRowControlSettingsBackend();
        public IPositionRowControlSettingsBackend PositionRowControlSettings
        {
            get { return this.positionRowControlSettings; }
            set { this.positionRowControlSettings = value; }
        }

        protected IInfoPanelControlSettingsBackend infoPanelControlSettings = new InfoPanelControlSettingsBackend();
        public IInfoPanelControlSettingsBackend InfoPanelControlSettings
        {
            get { return this.infoPanelControlSettings; }
            set { this.infoPanelControlSettings = value; }
        }

        protected bool settingsPanelVisible;
        public bool SettingsPanelVisible
        {
            get { return this.settingsPanelVisible; }
            set { settingsPanelVisible = value; }
        }

        /// <summary>
        /// False by default, so a new backend inherits this flag, and the stored false in
        /// settingsPanelVisible is ignored until a value is set through the frontend.
        /// </summary>
        public bool SettingsPanelVisibleHasValue { get; set; }

        protected bool orderPanelVisible;
        public bool OrderPanelVisible
        {
            get { return this.orderPanelVisible; }
            set { this.orderPanelVisible = value; }
        }

        /// <summary>
        /// Works like SettingsPanelVisibleHasValue, for the order panel flag.
        /// </summary>
        public bool OrderPanelVisibleHasValue { get; set; }

        /// <summary>
        /// The chart section is where ChartFormPresenter stores the ticker, segment and lot display
        /// flags.
        /// </summary>
        protected IChartSettingsBackend chartSettings = new ChartSettingsBackend();
        public IChartSettingsBackend ChartSettings
        {
            get { return this.chartSettings; }
            set { this.chartSettings = value; }
        }

        protected IChartOrderEntrySettingsBackend chartOrderEntrySettings = new ChartOrderEntrySettingsBackend();
        public IChartOrderEntrySettingsBackend ChartOrderEntrySettings
        {
            get { return this.chartOrderEntrySettings; }
            set { this.chartOrderEntrySettings = value; }
        }
    }
}
