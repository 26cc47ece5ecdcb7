/*
 * Describes the Time & Sales settings UI. It names the settings group, exposes the shared
 * "TimeSales" persist id with an "All windows" entry, and lists open windows. It then fills an
 * editor pane whose editors bind to properties of the frontend settings, its window settings and
 * its nested display settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm
{
	public class TimeSalesFormSettingsInterfaceInstaller : ISettingsInterfaceInstaller
	{
		private readonly ILinkManager linkManager;

		public TimeSalesFormSettingsInterfaceInstaller(ILinkManager linkManager)
		{
			this.linkManager = linkManager;
		}

		public void SetUpSettingsGroup(IGroupSettingsObject settings, System.Type windowType)
		{
			// "TimeSales" is the same literal the defaults installer checks for.
			settings.SetGroupName(Strings.T("Time & Sales"))
				.ShowGroupItemId("TimeSales")
				.ShowPersistId("TimeSales", null, Strings.T("All windows"))
				.ShowOpenWindows(true);
		}

		public void BuildSettingPane(IEditorPane editorPane, ISettings settings, System.Type windowType)
		{
			// The cast needs settings to be the TimeSalesFormSettings frontend; any other
			// ISettings throws InvalidCastException here.
			var casted = (TimeSalesFormSettings)settings;

			// The link group editor works through linkManager, keyed by the settings' persist id.
			// The size filter editor limits input to 0 through int.MaxValue in steps of 10, even
			// though SizeFilter is a long.
			editorPane
			  .AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)
			  .AddLinkGroupEditor(Strings.T("Link group"), this.linkManager, settings.PersistId)
			  .AddFontEditor(Strings.T("Basic font"), casted.DisplaySettings, () => casted.DisplaySettings.Font)
			  .AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns"), casted.DisplaySettings.GridSettings.ColumnSettings, "Header", "Visible")

			  .AddBoolEditor(Strings.T("Using SizeFilter On"), casted, () => casted.UseFilter)
			  .AddIntegerUpDownEditor(Strings.T("Size Filter Value"), casted, () => casted.SizeFilter, 0, int.MaxValue, 10)

			  .AddEnumEditor(Strings.T("Show print sizes in"), casted.DisplaySettings, () => casted.DisplaySettings.PrintSizeUnits)
			  .AddEnumEditor(Strings.T("Show bid/ask quote sizes in"), casted.DisplaySettings, () => casted.DisplaySettings.BaqSizeUnits);
		}
	}
}
