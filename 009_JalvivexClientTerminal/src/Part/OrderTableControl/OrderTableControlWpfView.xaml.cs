/*
 * WPF code-behind for an order grid that creates its view model with a dispatcher provider tied to
 * this control's Dispatcher, then forwards grid events to it. Delete or Escape cancels the
 * selected orders, a double click opens a replace form for the current row, and each selection
 * change passes the selected rows on. Dispose releases the view model and grid before the base
 * control.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using NLog;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    /// <summary>
    /// Interaction logic for OrderTableControlWpfView.xaml
    /// </summary>
    public partial class OrderTableControlWpfView : DisposingUserControl, IOrderTableControlView
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        readonly OrderTableControlWpfViewModel viewModel;

        public OrderTableControlWpfView()
        {
            // Created before InitializeComponent, so ViewModel is already non-null while the XAML
            // loads.
            viewModel = OrderTableControlWpfViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            InitializeComponent();
        }

        public OrderTableControlWpfViewModel ViewModel { get { return viewModel; } }

        public override void Dispose()
        {
            viewModel.Dispose();
            OrdersDataGrid.Dispose();
            base.Dispose();
        }

        private void OnOrdersDataGridKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Escape)
            {
                // With no selection the key is ignored and nothing is logged.
                if (OrdersDataGrid.SelectedItems.Count > 0)
                {
                    logger.Info($"{e.Key} has been pressed. Cancelling {OrdersDataGrid.SelectedItems.Count} selected orders");
                    viewModel.CancelSelected();
                }
            }
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel.ShowReplaceOrderForm((OrdersRow)OrdersDataGrid.CurrentItem);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OfType drops grid items that are not OrdersRow, and ToList hands over a separate
            // list that later grid selection changes do not alter.
            viewModel.SelectedOrders = OrdersDataGrid.SelectedItems.OfType<OrdersRow>().ToList();
        }
    }
}
