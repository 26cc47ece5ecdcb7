/*
 * Hosts the cover panel and owns its view model, which is created as an auto-notify proxy before
 * InitializeComponent so the instance already exists while the XAML part loads. ViewModel always
 * returns that same instance.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    /// <summary>
    /// Interaction logic for CoverPositionsPanelView.xaml
    /// </summary>
    public partial class CoverPositionsPanelView : UserControl, ICoverPositionsPanelView
    {
        private readonly CoverPositionPanelViewModel viewModel;

        public CoverPositionsPanelView()
        {
            viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<CoverPositionPanelViewModel>();
            InitializeComponent();
        }

        public CoverPositionPanelViewModel ViewModel
        {
            get { return viewModel; }
        }
        
    }
}
