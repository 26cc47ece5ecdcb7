/*
 * Hosts the trader-parameters edit control in a settings-aware window, exposes the view model and
 * embedded control, and routes the interface's Close and Activated to the window's own.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TraderParametersEditControl;

namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    public partial class TraderParametersEditFormView : SettingsAwareWpfWindow, ITraderParametersEditFormView
    {
        public TraderParametersEditFormView()
        {
            // Assigned before InitializeComponent, so ViewModel is already set while the markup
            // loads.
            viewModel = TraderParametersEditFormViewModel.Create();
            InitializeComponent();
        }

        private readonly TraderParametersEditFormViewModel viewModel;
        public TraderParametersEditFormViewModel ViewModel => viewModel;
        public TraderParametersEditControlView EditControl => TraderParametersEditControl;

        void IWindowOperations.Close()
        {
            Close();
        }

        /// <summary>
        /// Handlers attach directly to the window's Activated event.
        /// </summary>
        event EventHandler IWindowOperations.Activated
        {
            add => Activated += value;
            remove => Activated -= value;
        }
    }
}
