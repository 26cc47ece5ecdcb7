/*
 * Holds the stored settings of a positions window. There are separate grid settings and totals-row
 * settings for the all-positions view and for the open-positions view, plus cover panel settings
 * and a few simple choices: open tab, size units, filter text and filter visibility. Each simple
 * choice has its own HasValue flag. That flag is a separate auto-property, so setting a value does
 * not set its flag; callers set both. The FrontendSettingsType attribute pairs this backend with
 * PositionsFormSettings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    [FrontendSettingsType(typeof(PositionsFormSettings))]
    public class PositionsFormSettingsBackend : LinkableWindowPresenterSettingsBackend, IPositionsFormSettingsBackend
    {
        #region IPositionsFormSettingsBackend's Members

        /// <summary>
        /// Each view gets its own backend instance, so column changes made on one tab do not carry
        /// over to the other tab's grid.
        /// </summary>
        protected IPositionsControlSettingsBackend allPositionsGridSettings = new PositionsControlSettingsBackend();
        protected IPositionsControlSettingsBackend openPositionsGridSettings = new PositionsControlSettingsBackend();

        /// <summary>
        /// The totals rows are split by tab in the same way as the grids, with one instance per
        /// view.
        /// </summary>
        protected ITotalPositionRowControlSettingsBackend allPositionsTotalsRowControlSettings =
            new TotalPositionRowControlSettingsBackend();

        protected ITotalPositionRowControlSettingsBackend openPositionsTotalsRowControlSettings =
            new TotalPositionRowControlSettingsBackend();

        protected ICoverPositionsPanelSettingsBackend coverPositionsPanelSettings = new CoverPositionsPanelSettingsBackend();
        
        public IPositionsControlSettingsBackend AllPositionsGridSettings
        {
            get { return allPositionsGridSettings; }
            set { allPositionsGridSettings = value; }
        }

        public IPositionsControlSettingsBackend OpenPositionsGridSettings
        {
            get { return openPositionsGridSettings; }
            set { openPositionsGridSettings = value; }
        }

        public ITotalPositionRowControlSettingsBackend AllPositionsTotalsRowControlSettings
        {
            get { return allPositionsTotalsRowControlSettings; }
            set { allPositionsTotalsRowControlSettings = value; }
        }

        public ITotalPositionRowControlSettingsBackend OpenPositionsTotalsRowControlSettings
        {
            get { return openPositionsTotalsRowControlSettings; }
            set { openPositionsTotalsRowControlSettings = value; }
        }

        public ICoverPositionsPanelSettingsBackend CoverPositionsPanelSettings
        {
            get { return coverPositionsPanelSettings; }
            set { coverPositionsPanelSettings = value; }
        }

        /// <summary>
        /// The field is not initialised, so it starts at the enum's zero value until OpenTab is
        /// assigned.
        /// </summary>
        protected PositionsTabType openTab;

        public PositionsTabType OpenTab
        {
            get { return openTab; }
            set { openTab = value; }
        }

        /// <summary>
        /// The OpenTab setter does not change this flag; it stays false until assigned on its own.
        /// </summary>
        public bool OpenTabHasValue { get; set; }

        protected SizeUnits sizeUnits;

        public SizeUnits SizeUnits
        {
            get { return sizeUnits; }
            set { sizeUnits = value; }
        }

        public bool SizeUnitsHasValue { get; set; }

        /// <summary>
        /// The filter starts as an empty string rather than null, so reading Filter before it is
        /// ever set yields "".
        /// </summary>
        protected string filter = string.Empty;

        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public bool FilterHasValue { get; set; }

        protected bool showFilter;

        public bool ShowFilter
        {
            get { return showFilter; }
            set { showFilter = value; }
        }

        /// <summary>
        /// ShowFilter starts false, and this flag starts false too, until each is assigned.
        /// </summary>
        public bool ShowFilterHasValue { get; set; }

        #endregion
    }
}
