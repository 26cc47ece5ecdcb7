/*
 * Plain storage behind TotalPositionRowControlSettings. It holds nested grid settings, which start
 * as a new empty DataGridSettingsBackend, and a SizeUnits value with a separate presence flag.
 */
namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl
{
    using Common.Utils;
    using CustomControl.Grid;
    using Framework.Formatting;
    using Framework.Settings;

    [FrontendSettingsType(typeof(TotalPositionRowControlSettings))]
    public class TotalPositionRowControlSettingsBackend : AbstractSettingsBackend, ITotalPositionRowControlSettingsBackend
    {
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();
        protected SizeUnits sizeUnits;

        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        public SizeUnits SizeUnits
        {
            get { return sizeUnits; }
            set { sizeUnits = value; }
        }

        /// <summary>
        /// The enum's default is itself a valid value, so this flag records whether SizeUnits was
        /// set; the frontend inherits while it is false.
        /// </summary>
        public bool SizeUnitsHasValue { get; set; }
    }
}
