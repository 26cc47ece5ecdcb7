/*
 * Builds the settings UI for positions windows. SetUpSettingsGroup names the group and its persist
 * options. BuildSettingPane casts the settings to PositionsFormSettings and adds editors for:
 * window behaviour, link group, column order and visibility of the four grids, grid fonts, filter
 * and size options, cover-panel buttons, and default cover destinations. Whether the current user
 * is a manager, fetched once per pane, decides which cover buttons can be toggled. The link
 * manager and current-user service come in through the constructor and are only read.
 */
using System;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public class PositionsFormSettingsInterfaceInstaller : ISettingsInterfaceInstaller
    {
        private readonly ILinkManager linkManager;
        private readonly ICurrentUserService currentUserService;

        public PositionsFormSettingsInterfaceInstaller(ILinkManager linkManager, ICurrentUserService currentUserService)
        {
            this.linkManager = linkManager;
            this.currentUserService = currentUserService;
        }

        /// <summary>
        /// Configures the group as a fluent chain on the same settings object: its translated name,
        /// the "AllPositions" item id, an "All windows" persist option, and the listing of open
        /// windows.
        /// </summary>
        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings
                .SetGroupName(Strings.T("Positions"))
                .ShowGroupItemId("AllPositions")
                .ShowPersistId("AllPositions", null, Strings.T("All windows"))
                .ShowOpenWindows(true);
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // The cast throws InvalidCastException if the pane is built for any other settings
            // type.
            var casted = (PositionsFormSettings) settings;

            // Read once here and reused by both manager checks below, so the pane's layout is
            // fixed at build time.
            var isManager = currentUserService.IsManagerOrFailSync();

            // The TopMost editor binds to the nested WindowSettings object, and the link group
            // editor is keyed by this window's PersistId.
            editorPane
                .AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)
                .AddLinkGroupEditor(Strings.T("Link group"), linkManager, settings.PersistId);

            // Four column editors follow, one per grid: all positions, open positions, all totals
            // and open totals. Each edits that grid's ColumnSettings through its "Header" and
            // "Visible" properties.
            editorPane.AddColumnsCollectionEditor(
                           $"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("All Positions")}",
                           casted.AllPositionsGridSettings.GridSettings.ColumnSettings,
                           "Header", "Visible");

            editorPane.AddColumnsCollectionEditor(
               $"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("Open Positions")}",
               casted.OpenPositionsGridSettings.GridSettings.ColumnSettings,
               "Header", "Visible");

            editorPane.AddColumnsCollectionEditor(
                $"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("All Totals")}",
                casted.AllPositionsTotalsRowControlSettings.GridSettings.ColumnSettings,
                "Header", "Visible");

            editorPane.AddColumnsCollectionEditor(
                $"{Strings.T("Order and Visibility of the Columns")}: {Strings.T("Open Totals")}",
                casted.OpenPositionsTotalsRowControlSettings.GridSettings.ColumnSettings,
                "Header", "Visible");

            // Only the two position grids get font editors; the totals grids are not listed here.
            editorPane.AddFontEditor(Strings.T("Basic font") + ": " + Strings.T("All Positions"), casted.AllPositionsGridSettings, () => casted.AllPositionsGridSettings.Font);
            editorPane.AddFontEditor(Strings.T("Basic font") + ": " + Strings.T("Open Positions"), casted.OpenPositionsGridSettings, () => casted.OpenPositionsGridSettings.Font);

            // Both editors bind to properties on the root settings object itself, not to a nested
            // backend.
            editorPane
                               .AddBoolEditor(Strings.T("Show filter string"), casted, () => casted.ShowFilter)
                               .AddEnumEditor(Strings.T("Show Size Totals in"), casted, () => casted.SizeUnits);

            // Managers cannot toggle the 'Cover all', 'Cover longs' and 'Cover shorts' buttons,
            // while 'Cover selected' is offered to every user.
            if (!isManager)//cover panel editor
                editorPane.AddBoolEditor(Strings.T("Is 'Cover all' button visible"), casted.CoverPositionsPanelSettings,
                    () => casted.CoverPositionsPanelSettings.IsCoverAllButtonVisible);
            editorPane.AddBoolEditor(Strings.T("Is 'Cover selected' button visible"), casted.CoverPositionsPanelSettings,
                () => casted.CoverPositionsPanelSettings.IsCoverSelectedButtonVisible);
            if (!isManager)
            {
                editorPane.AddBoolEditor(Strings.T("Is 'Cover longs' button visible"), casted.CoverPositionsPanelSettings,
                    () => casted.CoverPositionsPanelSettings.IsCoverLongsButtonVisible);
                editorPane.AddBoolEditor(Strings.T("Is 'Cover shorts' button visible"), casted.CoverPositionsPanelSettings,
                    () => casted.CoverPositionsPanelSettings.IsCoverShortsButtonVisible);
            }
            // One string editor per market. The label names the market through the enum value's
            // display name, and each editor writes to its own destination property.
            editorPane.AddStringEditor(Strings.T(@"Default {0} market cover destination", DisplayNameHelper.GetEnumValueDisplayName(Config.Enums.MajorMarkets.USMARKET)),
                casted.CoverPositionsPanelSettings, () => casted.CoverPositionsPanelSettings.DefaultUSCoverDestination, false);
            editorPane.AddStringEditor(Strings.T(@"Default {0} market cover destination", DisplayNameHelper.GetEnumValueDisplayName(Config.Enums.MajorMarkets.USUSDT)),
                casted.CoverPositionsPanelSettings, () => casted.CoverPositionsPanelSettings.DefaultUSUSDTCoverDestination, false);
        }
    }
}
