/*
 * Debug-category command that opens the test form on a UI thread of its own. Execute starts a
 * background STA thread, builds and activates the WPF view there, and returns at once. Errors
 * while building or showing the view are logged and shown in a message box on that thread.
 */
using System;
using System.Threading;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Wpf;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Test
{
	/// <summary>
	/// Open test form
	/// </summary>
	public class ShowTestFormCommand : EventCommandBase
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		public const string ShowTestFormCommandId = "ShowTestForm";

		public ShowTestFormCommand() : base(ShowTestFormCommandId, DebugCommandProvider.CategoryInfo)
		{
		}

		public override bool Execute(ICommandParameters parameters, IEventContext context)
		{
			var staThread = new Thread(() =>
			{
				try
				{
					TestFormWpfView form = new TestFormWpfView();
					form.Closed += (s, e) => form = null;
					form.ActivateView();
				}
				catch (Exception e)
				{
					logger.Warn(e, "TestForm failed with exception");
					WpfMessageBox.Show(null, e.ToString(), Strings.T("Exception in test form"));
				}
			}) {Name = "Test Form UI thread", IsBackground = true};
			// WPF views need a single-threaded apartment, so this has to be set before Start.
			staThread.SetApartmentState(ApartmentState.STA);
			staThread.Start();
			// True comes back before the form opens, so a later failure never reaches the caller.
			return true;
		}

		public override string GetDescription(ICommandParameters parameters)
		{
			return Strings.T("Open test form");
		}
	}
}
