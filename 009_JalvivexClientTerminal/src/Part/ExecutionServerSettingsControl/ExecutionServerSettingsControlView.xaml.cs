/*
 * Creates the view model bound to this control's Dispatcher before InitializeComponent runs,
 * exposes it to the presenter, and disposes it together with the view.
 */
using System.Windows.Controls;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	public partial class ExecutionServerSettingsControlView : UserControl, IExecutionServerSettingsControlView
	{
		private readonly ExecutionServerSettingsControlViewModel viewModel;

		public ExecutionServerSettingsControlView()
		{
			viewModel = ExecutionServerSettingsControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
			InitializeComponent();
		}

		public ExecutionServerSettingsControlViewModel ViewModel
		{
			get { return viewModel; }
		}

		public virtual void Dispose()
		{
			viewModel.Dispose();
		}
	}
}
