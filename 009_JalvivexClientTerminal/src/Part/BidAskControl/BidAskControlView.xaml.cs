/*
 * A WPF control that owns a view model tied to the control's own dispatcher and hands attach,
 * detach and settings calls straight to it. The presenter talks only to this view, and the view
 * model does the work.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public partial class BidAskControlView : Control, IBidAskControlView
    {
        public BidAskControlViewModel ViewModel => viewModel;

        private readonly BidAskControlViewModel viewModel;

        public BidAskControlView()
        {
            // The dispatcher provider wraps this control's Dispatcher, tying the view model to the
            // thread that created the control.
            viewModel = BidAskControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            InitializeComponent();
        }

        public void Attach(BidAskControlModel model, ILinkDataService dataService)
        {
            viewModel.Attach(model, dataService);
        }

        public void Detach()
        {
            viewModel.Detach();
        }

        public void ApplySettings(IBidAskControlSettingsFrontend savedSettings)
        {
            viewModel.ApplySettings(savedSettings);
        }
    }
}
