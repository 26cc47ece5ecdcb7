/*
 * Wires the execution server settings control to its view. The constructor builds a new model and
 * passes it, with the authentication service and the server-name provider, to the view's view
 * model. Settings go on to the view model, and view teardown disposes the view.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	public class ExecutionServerSettingsControlPresenter : IDisposablePresenter
	{
		private readonly ExecutionServerSettingsModel model;
		private readonly IExecutionServerSettingsControlView view;

		public ExecutionServerSettingsControlPresenter(IExecutionServerSettingsControlView view, BusAuthenticationService busAuthenticationService, IExecutionServerNamesProvider executionServerNamesProvider)
		{
			this.view = view;
			this.model = ExecutionServerSettingsModel.Create();
			view.ViewModel.Init(model, busAuthenticationService, executionServerNamesProvider);
		}

		public void ApplySettings(IExecutionServerSettingsControlSettingsFrontend settings)
		{
			view.ViewModel.ApplySettings(settings);
		}

		public void HandleViewDestroyed()
		{
			view.Dispose();
		}
	}
}
