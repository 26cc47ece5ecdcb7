/*
 * Supplies the settings for the combined orders-and-executions window. It builds default settings
 * for a persist id and registers the window's settings group. It also fills the editor pane with
 * controls for that settings object. The pane has editors for the window, the tab and the filter,
 * and column, font and color editors for each grid. Each editor gets the object that owns the
 * property and a lambda that picks the property, so an edit lands on the matching grid's settings
 * object.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;
using System;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    /// <summary>
    /// Implements both the defaults/group contract and the pane-building contract, so one instance
    /// serves the settings store and the settings UI.
    /// </summary>
    public class CompositeOrderTablesFormSettingsInstaller : ISettingsInstaller, ISettingsInterfaceInstaller
    {
        /// <summary>
        /// Every persist id, including the shared "AllOrdersAndExecutions" one, gets a new backend.
        /// The backend is tagged with that id and has default window position settings, and it is
        /// wrapped into an ISettings before it is returned. windowType is not read.
        /// </summary>
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            if (persistId == "AllOrdersAndExecutions")
            {
                return SettingsWrapper.WrapBackend(new CompositeOrderTablesFormSettingsBackend
                {
                    PersistId = persistId,
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                });
            }

            return SettingsWrapper.WrapBackend(new CompositeOrderTablesFormSettingsBackend
            {
                PersistId = persistId,
                WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
            });
        }

        /// <summary>
        /// Names the group and shows the shared "AllOrdersAndExecutions" entry, labelled "All
        /// windows". ShowOpenWindows(true) presumably also lists windows that are currently open,
        /// each with its own settings.
        /// </summary>
        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings.SetGroupName(Strings.T("Orders & Executions"))
                .ShowGroupItemId("AllOrdersAndExecutions", null)
                .ShowPersistId("AllOrdersAndExecutions", null, Strings.T("All windows"))
                .ShowOpenWindows(true);
        }

        /// <summary>
        /// Builds settings pane.
        /// </summary>
        /// <param name="editorPane">EditorPane to build settings pane upon.</param>
        /// <param name="settings">Settings object to get current values of settigs from.</param>
        /// <param name="windowType">Type of Window settings being build for.</param>
        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // Direct cast, so an ISettings of any other type throws InvalidCastException before
            // any editor is added.
            CompositeOrderTablesFormSettings casted = (CompositeOrderTablesFormSettings)settings;

            // The window's TopMost flag is edited on WindowSettings, not on the form settings.
            // OpenTab and ShowFilter live on the form settings themselves, which are the same
            // values the view model reads in ApplySettings.
            editorPane
                .AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)

                .AddEnumEditor(Strings.T("Default Opened Tab"), casted, () => casted.OpenTab, null)

                .AddBoolEditor(Strings.T("Show filter string"), casted, () => casted.ShowFilter)

                .AddColumnsCollectionEditor($"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings.GridSettings.ColumnSettings,
                    "Header", "Visible")

                .AddColumnsCollectionEditor($"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("Executions")}", casted.ExecutionsGridSettings.DGridSettings.ColumnSettings,
                    "Header", "Visible")

                .AddColumnsCollectionEditor($"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings.GridSettings.ColumnSettings,
                    "Header", "Visible")

                .AddFontEditor($"{Strings.T("Basic font")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.Font)

                .AddFontEditor($"{Strings.T("Basic font")}: {Strings.T("Executions")}", casted.ExecutionsGridSettings, () => casted.ExecutionsGridSettings.Font)

                .AddFontEditor($"{Strings.T("Basic font")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.Font)

                .AddColorEditor($"{Strings.T("Accepted order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.AcceptedOrderColor, false)

                .AddColorEditor($"{Strings.T("Rejected order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.RejectedOrderColor, false)

                .AddColorEditor($"{Strings.T("Canceled order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.CanneledOrderColor, false)

                .AddColorEditor($"{Strings.T("Canceled part order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.CanneledPartOrderColor, false)

                .AddColorEditor($"{Strings.T("Filled order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.FilledOrderColor, false)

                .AddColorEditor($"{Strings.T("Partially filled order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.PartiallyFilledOrderColor, false)

                .AddColorEditor($"{Strings.T("Triggered order color")}: {Strings.T("All Orders")}", casted.AllOrdersGridsSettings, () => casted.AllOrdersGridsSettings.TriggeredOrderColor, false)

                .AddColorEditor($"{Strings.T("Accepted order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.AcceptedOrderColor, false)

                .AddColorEditor($"{Strings.T("Rejected order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.RejectedOrderColor, false)

                .AddColorEditor($"{Strings.T("Canceled order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.CanneledOrderColor, false)

                .AddColorEditor($"{Strings.T("Canceled part order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.CanneledPartOrderColor, false)

                .AddColorEditor($"{Strings.T("Filled order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.FilledOrderColor, false)

                .AddColorEditor($"{Strings.T("Partially filled order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.PartiallyFilledOrderColor, false)

                .AddColorEditor($"{Strings.T("Triggered order color")}: {Strings.T("Open Orders")}", casted.OpenOrdersGridsSettings, () => casted.OpenOrdersGridsSettings.TriggeredOrderColor, false)
                ;
        }
    }
}
