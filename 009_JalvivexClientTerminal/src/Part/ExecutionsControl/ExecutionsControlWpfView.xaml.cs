/*
 * WPF view for executions: it builds its view model on this view's own dispatcher, then loads its
 * markup, and disposes the view model together with the grid.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
	public partial class ExecutionsControlWpfView : IExecutionControlView
	{
		public ExecutionsControlWpfViewModel ViewModel { get; private set; }

		public ExecutionsControlWpfView()
		{
			// The view model is created before InitializeComponent, so it already exists when the
			// markup loads.
			this.ViewModel = ExecutionsControlWpfViewModel.Create(new WpfDispatcherProvider(Dispatcher));
			this.InitializeComponent();
		}

		public override void Dispose()
		{
			base.Dispose();
			ExecutionsDataGrid.Dispose();
			ViewModel.Dispose();
		}
	}
}
