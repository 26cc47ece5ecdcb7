/*
 * Code-behind for the replace-order window: it sets a translated title and exposes its embedded
 * control through the control-view interface. Its satellite-form Show and Closed map straight onto
 * the window's own.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderForm
{
    public partial class ReplaceOrderFormView : ManagedWpfViewBase, IReplaceOrderFormView, ISatelliteFormView
    {
        public ReplaceOrderFormView()
        {
            InitializeComponent();
            Title = Strings.T("Replace order");
        }

        public ReplaceOrderControl.IReplaceOrderControlView GetReplaceOrderControl()
        {
            return ReplaceOrderControl;
        }

        void ISatelliteFormView.Show()
        {
            Show();
        }

        event System.EventHandler ISatelliteFormView.Closed
        {
            // Handlers are attached directly to the window's Closed event.
            add { Closed += value; }
            remove { Closed -= value; }
        }
    }
}
