/*
 * Code-behind for the replace-order control: it creates its view model through the auto-notify
 * proxy creator, passing itself in. Pressing Enter anywhere in the grid runs the view model's
 * replace command, and Shutdown closes whichever window hosts the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Key = System.Windows.Input.Key;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderControl
{
    public partial class ReplaceOrderControlView : UserControl, IReplaceOrderControlView
    {
        public ReplaceOrderControlView()
        {
            // The view model is assigned before InitializeComponent, so it already exists when the
            // XAML is loaded.
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ReplaceOrderControlViewModel>(this);
            InitializeComponent();
        }

        public ReplaceOrderControlViewModel ViewModel
        {
            get;
            set;
        }

        public void Shutdown()
        {
            Window window = Window.GetWindow(this);
            // GetWindow gives null when the control is not hosted in a window, and then there is
            // nothing to close.
            if (window == null)
                return;

            window.Close();
        }

        private void OnReplaceOrderControlGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            ViewModel.ReplaceOrderCommand.Execute(null);
            // Marking the key handled stops Enter from reaching the focused input after the
            // command has run.
            e.Handled = true;
        }
    }
}
