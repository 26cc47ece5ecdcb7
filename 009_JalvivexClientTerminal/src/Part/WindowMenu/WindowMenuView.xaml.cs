/*
 * Code-behind for the menu control: it creates its view model through the auto-notify proxy
 * creator before InitializeComponent and forwards the model supplied by the presenter to that view
 * model.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.WindowMenu
{
    public partial class WindowMenuView : UserControl, IWindowMenuView
    {
        private readonly WindowMenuViewModel viewModel;

        public WindowMenuView()
        {
            viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<WindowMenuViewModel>();
            InitializeComponent();
        }

        public WindowMenuViewModel ViewModel => viewModel;
        public virtual void Attach(WindowMenuModel model)
        {
            viewModel.Attach(model);
        }
    }
}
