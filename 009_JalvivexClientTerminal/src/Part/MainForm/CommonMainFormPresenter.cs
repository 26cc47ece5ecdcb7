/*
 * Builds the main-form presenter used by the client terminal. The constructor passes its services
 * unchanged to the MainFormPresenter base. It then creates a MainControl presenter for the
 * main-control view that the form view exposes, and registers that child presenter with the base.
 * The window caption is fixed.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Updates;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using MainControl=Jalvivex.ClientTerminal.Part.MainControl;
using Jalvivex.ClientTerminal.Part.MainControl;
using System.Windows.Forms;
using Jalvivex.Common.Utils;
using Jalvivex.Config;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework.Layout;


namespace Jalvivex.ClientTerminal.Part.MainForm
{
	public class CommonMainFormPresenter : MainFormPresenter
	{
		public CommonMainFormPresenter(IMainFormView view, 
			IServersMultiplexor serversMultiplexor, 
			IWindowManagerEx windowManager, 
			ICloseMinimizeManager closeManager, 
			IHotkeyManager hotkeyManager,
			IUpdateManager updateManager,
			ILayoutManager layoutManager)
			:base(view, serversMultiplexor, windowManager, closeManager, hotkeyManager, updateManager, layoutManager)
		{

			// The child presenter is built from the sub-view taken from the same form view. It is
			// handed to the inherited AddDisposablePresenter rather than kept in a field of its
			// own.
			var mainControl = new MainControl.MainControlPresenter(view.GetMainControlView());
			AddDisposablePresenter(mainControl);
		}

		public override string Caption
		{
			// A verbatim constant, so the caption never depends on the view or on the connected
			// servers.
			get { return @"Jalvivex"; }
		}


	}
}
