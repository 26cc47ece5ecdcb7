/*
 * Describes how watch list settings appear in the settings editor. One part sets up the group,
 * with its shared "All windows" entry and the open windows. The other builds the editor pane with
 * fields for always-on-top, link group, title, font, and column order and visibility.
 */
using System;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;
using Jalvivex.ClientTerminal.Part.WatchListControl;

namespace Jalvivex.ClientTerminal.Part.WatchListForm {
    public class WatchListFormSettingsInterfaceInstaller : ISettingsInterfaceInstaller {
        private readonly ILinkManager linkManager;

        public WatchListFormSettingsInterfaceInstaller(ILinkManager linkManager) {
            this.linkManager = linkManager;
        }

        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType) {
            // The category id serves as both the group item id and the persist id of the "All
            // windows" entry, the same id the settings installer checks for.
            settings
                .SetGroupName(Strings.T("Watch list"))
                .ShowGroupItemId(WatchListFormPresenter.WatchListCategoryId)
                .ShowPersistId(WatchListFormPresenter.WatchListCategoryId, null, Strings.T("All windows"))
                .ShowOpenWindows();
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType) {
            // Settings of any other type make this cast throw InvalidCastException.
            var casted = (WatchListFormSettings)settings;
            editorPane
                .AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)

                .AddLinkGroupEditor(Strings.T("Link group"), linkManager, settings.PersistId)
                .AddStringEditor(Strings.T("Title"), casted, () => casted.Caption)
                .AddFontEditor(Strings.T("Basic font"), casted.DisplaySettings, () => casted.DisplaySettings.Font)
                .AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns"), casted.DisplaySettings.GridSettings.ColumnSettings, "Header", "Visible")
                ;
        }
    }
}
