/*
 * WPF window serving as the settings window view, routing the interface's Close and Activated to
 * its own members and exposing its pane.
 */
using System;
using System.Windows;
using System.Windows.Forms;

using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.Settings.Window
{
	public partial class SettingsWpfWindowView : SettingsAwareWpfWindow, ISettingsWindowView
	{
		public SettingsWpfWindowView()
		{
			InitializeComponent();
		}

		void IWindowOperations.Close()
			=> Close();

		/// <summary>
		/// Handlers added through the interface attach directly to the WPF Activated event.
		/// </summary>
		event EventHandler IWindowOperations.Activated
		{
			add { Activated += value; }
			remove { Activated -= value; }
		}

		public void Attach(ISettingsWindowObserver formObserver)
		{
		}

		public ISettingsWindowPane WindowPane => Pane;

		public void ApplySettings(SettingsFormSettings settings)
		{
			// Only the window part of the settings reaches the base class.
			base.ApplySettings(settings.WindowSettings);
		}
	}
}
