/*
 * WPF window that builds its view model before loading its XAML and hands the three embedded order
 * and execution controls to callers. Applying settings splits them: window layout goes to the base
 * window, the rest to the view model, and the link-settings panel is pointed at the saved persist
 * id.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.ExecutionsControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Component = System.ComponentModel.Component;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    /// <summary>
    ///     Interaction logic for CompositeOrderTablesFormWpfView.xaml
    /// </summary>
    public partial class CompositeOrderTablesFormWpfView : SettingsAwareWpfWindow, ICompositeOrderTablesFormView
    {
        private readonly CompositeOrderTablesFormViewModel viewModel;

        public CompositeOrderTablesFormWpfView()
        {
            // The view model is created before InitializeComponent, so it is already set if
            // anything reads ViewModel while the XAML loads.
            viewModel = CompositeOrderTablesFormViewModel.Create();
            InitializeComponent();
        }

        public CompositeOrderTablesFormViewModel ViewModel
        {
            get { return viewModel; }
        }

        public void ApplySettings(CompositeOrderTablesFormSettings settings)
        {
            base.ApplySettings(settings.WindowSettings);
            viewModel.ApplySettings(settings);
            LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
            // The category is fixed here and is not taken from the settings.
            LinkSettingsView.ViewModel.SelectedCategoryId = "AllOrdersAndExecutions";
        }

        /// <summary>
        /// These getters return controls declared in the XAML, which are only assigned once
        /// InitializeComponent has run.
        /// </summary>
        public ExecutionsControlWpfView GetExecutionsControl()
        {
            return ExecutionsControl;
        }

        public OrderTableControlWpfView GetOpenOrdersControl()
        {
            return OpenOrdersControl;
        }

        public OrderTableControlWpfView GetAllOrdersControl()
        {
            return AllOrdersControl;
        }
    }
}
