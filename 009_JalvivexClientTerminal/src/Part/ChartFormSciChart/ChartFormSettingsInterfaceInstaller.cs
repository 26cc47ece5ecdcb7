/*
 * Sets up the settings UI for chart windows. SetUpSettingsGroup names the "Charts" group, shows
 * its group item and persist ids (the latter with an "All windows" choice) and turns on the
 * open-windows list. BuildSettingPane casts the generic settings to ChartFormSettings, repairs an
 * unsupported render quality, and then chains one editor per option. Each editor is bound to the
 * object that owns the value and to a property expression. The settings it edits are spread across
 * window, chart, order-entry and position-row objects.
 */
using System;
using System.Collections;
using System.Linq.Expressions;

using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;
using static Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public class ChartFormSettingsInterfaceInstaller : ISettingsInterfaceInstaller
    {
        private readonly ILinkManager linkManager;

        public ChartFormSettingsInterfaceInstaller(ILinkManager linkManager)
        {
            this.linkManager = linkManager;
        }

        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType) {
	        settings.SetGroupName(T("Charts"))
	                .ShowGroupItemId("Charts2", null)
	                .ShowPersistId("Charts2", null, T("All windows"))
	                .ShowOpenWindows(true);
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
	        // A direct cast, so passing any settings type other than ChartFormSettings throws
	        // InvalidCastException.
	        ChartFormSettings casted = (ChartFormSettings)settings;

	        // The render-quality editor below lists only RenderQualities.Available. A stored value
	        // outside that list, for example one read from saved settings, is reset to Fast so the
	        // editor always starts on a choice it can show.
	        if (!RenderQualities.Available.Contains(casted.ChartSettings.RenderHQ))
	        {
		        casted.ChartSettings.RenderHQ = RenderQuality.Fast;
	        }

	        // Each call passes the owning object, such as WindowSettings, ChartSettings or casted
	        // itself, together with a lambda naming the property. The editors read and write that
	        // property through the lambda.
	        editorPane
		        .AddBoolEditor(T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)
		        .AddLinkGroupEditor(T("Link group"), linkManager, settings.PersistId)
		        .AddBoolEditor(T("Hide pre-/post-market data"), casted.ChartSettings, () => casted.ChartSettings.HidePrePostMarket)
		        .AddEnumEditor<RenderQuality>(T("Rendering quality"), casted.ChartSettings, () => casted.ChartSettings.RenderHQ, (IList)RenderQualities.Available)
		        .AddBoolEditor(T("Show ticker on main panel"), casted.ChartSettings, () => casted.ChartSettings.ShowTickerDisplay)
		        .AddBoolEditor(T("Show execution markers"), casted.ChartSettings, () => casted.ChartSettings.ShowExecutionMarkers)
		        .AddBoolEditor(T("Show orders"), casted.ChartSettings, () => casted.ChartSettings.IsOrderAnnotationVisible)
		        .AddBoolEditor(T("Show position"), casted.ChartSettings, () => casted.ChartSettings.IsPositionAnnotationVisible)
		        .AddBoolEditor(T("Show alerts"), casted.ChartSettings, () => casted.ChartSettings.IsAlertsAnnotationVisible)
		        .AddBoolEditor(T("Show chart overview panel"), casted.ChartSettings, () => casted.ChartSettings.ShowOverview)
		        .AddEnumEditor<ChartTooltipControl.ChartTooltipPosition>(T("Tooltip position"), casted.ChartSettings, () => casted.ChartSettings.ChartTooltipPosition)
                .AddBoolEditor(T("Show horizontal grid"), casted.ChartSettings, () => casted.ChartSettings.ShowHorizontalGrid)
                .AddBoolEditor(T("Show vertical grid"), casted.ChartSettings, () => casted.ChartSettings.ShowVerticalGrid)
		        .AddBoolEditor(T("Show chart order panel"), casted, () => casted.OrderPanelVisible)
                .AddBoolEditor(T("Show chart order confirmation window"), casted.ChartOrderEntrySettings, () => casted.ChartOrderEntrySettings.ShowConfirmationWindow)
		        .AddColumnsCollectionEditor(T("Order and Visibility of fields: {0}", T("position row tab")), casted.PositionRowControlSettings.GridSettings.ColumnSettings, "Header", "Visible");
        }
    }
}
