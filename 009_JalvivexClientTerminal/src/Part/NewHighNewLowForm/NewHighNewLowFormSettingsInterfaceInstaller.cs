/*
 * Builds the settings screen for new-high/new-low windows. SetUpSettingsGroup names the group and
 * offers an "All windows" entry plus the currently open windows. BuildSettingPane then adds one
 * editor per setting, binding each to the window settings, the link manager or the nested control
 * settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    class NewHighNewLowFormSettingsInterfaceInstaller : ISettingsInterfaceInstaller
    {
        private readonly ILinkManager linkManager;

        /// <summary>
        /// The link manager is kept only to feed the link group editor.
        /// </summary>
        public NewHighNewLowFormSettingsInterfaceInstaller(ILinkManager linkManager) 
        {
            this.linkManager = linkManager;
        }
        #region Implementation of ISettingsInterfaceInstaller

        public void SetUpSettingsGroup(IGroupSettingsObject settings, System.Type windowType)
        {
            // "NewHighNewLow" here matches the presenter's category id.
            settings.SetGroupName(Strings.T("New High New Low"))
                .ShowGroupItemId("NewHighNewLow")
                .ShowPersistId("NewHighNewLow", null, Strings.T("All windows"))
                .ShowOpenWindows(true);
        }

        public void BuildSettingPane(IEditorPane editorPane, Framework.Settings.ISettings settings, System.Type windowType)
        {
            // The cast throws InvalidCastException for any other settings type, so this pane only
            // works with new-high/new-low settings.
            var casted = (NewHighNewLowFormSettings)settings;
            editorPane.AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost);
            // The link group editor is keyed by the settings' persist id.
            editorPane.AddLinkGroupEditor(Strings.T("Link group"), linkManager, settings.PersistId);
            editorPane.AddFontEditor(Strings.T("Basic font"), casted.ControlSettings, () => casted.ControlSettings.Font);
            // Reads GridSettings through ControlSettings, so both must be non-null here.
            editorPane.AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns"), casted.ControlSettings.GridSettings.ColumnSettings, "Header", "Visible");

            // Price and volume bounds start at zero and step by one; nothing here checks that a
            // From value stays below its To value.
            editorPane.AddDecimalUpDownEditor(Strings.T("Price From"), casted.ControlSettings, () => casted.ControlSettings.PriceFrom, 0, decimal.MaxValue, decimal.One);
            editorPane.AddDecimalUpDownEditor(Strings.T("Price To"), casted.ControlSettings, () => casted.ControlSettings.PriceTo, 0, decimal.MaxValue, decimal.One);
            editorPane.AddDecimalUpDownEditor(Strings.T("Today Volume From"), casted.ControlSettings, () => casted.ControlSettings.TodayVolumeFrom, decimal.Zero, decimal.MaxValue, decimal.One);
            editorPane.AddDecimalUpDownEditor(Strings.T("Today Volume To"), casted.ControlSettings, () => casted.ControlSettings.TodayVolumeTo, decimal.Zero, decimal.MaxValue, decimal.One);
            editorPane.AddDecimalUpDownEditor(Strings.T("Average Volume From"), casted.ControlSettings, () => casted.ControlSettings.AverageVolumeFrom, decimal.Zero, decimal.MaxValue, decimal.One);
            editorPane.AddDecimalUpDownEditor(Strings.T("Average Volume To"), casted.ControlSettings, () => casted.ControlSettings.AverageVolumeTo, decimal.Zero, decimal.MaxValue, decimal.One);
            // Only the volatility bounds accept negative values, down to decimal.MinValue.
            editorPane.AddDecimalUpDownEditor(Strings.T("Today Volatility From"), casted.ControlSettings, () => casted.ControlSettings.TodayVolatilityFrom, decimal.MinValue, decimal.MaxValue, decimal.One);
            editorPane.AddDecimalUpDownEditor(Strings.T("Today Volatility To"), casted.ControlSettings, () => casted.ControlSettings.TodayVolatilityTo, decimal.MinValue, decimal.MaxValue, decimal.One);
        }

        #endregion
    }
}
