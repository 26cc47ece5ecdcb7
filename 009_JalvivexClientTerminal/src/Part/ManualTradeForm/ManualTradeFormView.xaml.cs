/*
 * Manual trade window that exposes its embedded trade control and maps the satellite window
 * interface onto its own Show and Closed.
 */
using System;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;
using Jalvivex.ClientTerminal.Part.ManualTradeControl;

namespace Jalvivex.ClientTerminal.Part.ManualTradeForm
{
    public partial class ManualTradeFormView : ManagedWpfViewBase, IManualTradeFormView
    {
        public ManualTradeFormView()
        {
            InitializeComponent();
            Title = Strings.T("Manual trade");
        }

        public IManualTradeControlView GetManualTradeControl()
        {
            return ManualTradeControl;
        }

        /// <summary>
        /// These explicit implementations forward to the Window members, so callers that hold only
        /// the interface can show the window and react to its closing.
        /// </summary>
        void ISatelliteFormView.Show()
        {
            Show();
        }

        event EventHandler ISatelliteFormView.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }
    }
}
