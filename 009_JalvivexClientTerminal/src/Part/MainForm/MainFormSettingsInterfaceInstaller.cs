/*
 * Hooks the main window into the settings system. Hard-coded defaults exist only for persist id
 * "Main". The settings group is named and shows that one item. The editor pane gets a single bool
 * editor, bound to the window settings' TopMost flag.
 */
using System;
using System.Windows;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
	public class MainFormSettingsInterfaceInstaller : ISettingsInstaller, ISettingsInterfaceInstaller
	{
		#region ISettingsInstaller Members

		public ISettings GetHardcodedDefaults(string persistId, Type windowType)
		{
			if (persistId == "Main")
			{
				return new MainFormSettingsBackend
				{
					PersistId = persistId,
					WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
				}.WrapBackend();
			}

			// Any other persist id gets null, so this installer supplies no defaults for it.
			return null;
		}

		public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
		{
			settings
				.SetGroupName(Strings.T("Main window"))
				.ShowGroupItemId("Main", null);
		}

		public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
		{
			// A direct cast, so settings of any other type throw InvalidCastException here.
			var casted = (MainFormSettings)settings;

			editorPane.AddBoolEditor(
				Strings.T("Always on top"),
				casted.WindowSettings,
				() => casted.WindowSettings.TopMost);
		}

		#endregion ISettingsInstaller Members
	}
}
