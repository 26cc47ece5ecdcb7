using Jalvivex.ClientTerminal.CustomControl.Grid;

namespace Jalvivex.ClientTerminal.CustomControl.SettingsPopup
{
    /// <summary>
    /// Settings pop-up of a grid window; it holds the grid settings its content edits.
    /// </summary>
    public class GridSettingsPopup : SettingsPopup
    {
        public IDataGridSettingsFrontend GridSettings { get; private set; }

        public void ApplySettings(IDataGridSettingsFrontend settings)
        {
            GridSettings = settings;
            Tag = settings.ColumnSettings;
        }
    }
}
