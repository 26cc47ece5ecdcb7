using System.Windows;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Castle.Core;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
	public partial class AlertsHistoryControlWpfView : DisposingUserControl, IAlertsHistoryControlView
	{
		private readonly AlertsHistoryControlWpfViewModel _viewModel;

		public AlertsHistoryControlWpfView()
		{
			_viewModel = AlertsHistoryControlWpfViewModel.Create(new WpfDispatcherProvider(Dispatcher));

			InitializeComponent();
		}

		public AlertsHistoryControlWpfViewModel ViewModel => _viewModel;

		/// <summary>
		/// The view model is disposed first, then the grid found in the visual tree, then the base
		/// control.
		/// </summary>
		public override void Dispose()
		{
			_viewModel.Dispose();

			// The grid is in the visual tree only once its tab has been shown; a grid never shown
			// was never loaded, so it has nothing to release.
			var grid = this.FindDescendantByType<SettingsAwareWpfDataGrid>();
			{
				grid?.Dispose();
			}

			base.Dispose();
		}
	}
}
