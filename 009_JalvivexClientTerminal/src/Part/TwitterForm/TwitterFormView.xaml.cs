/*
 * WPF window whose markup supplies a linker control, ticker panel and Twitter control, and which
 * exposes them plus its closing and activation through interfaces.
 */
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.TwitterControl;

using System;

namespace Jalvivex.ClientTerminal.Part.TwitterForm
{
    public partial class TwitterFormView : SettingsAwareWpfWindow, ITwitterFormView
    {
        public TwitterFormView() {
            InitializeComponent();
        }

        public LinkerControlView LinkerControl => LinkerControlView;

        public TickerPanelWpfView TickerSelector => this.TickerPanel;

        public TwitterControlView TwitterView => this.TwitterControl;

        /// <summary>
        /// The unqualified Close() binds to the window's own Close, not back to this explicit
        /// implementation.
        /// </summary>
        void IWindowOperations.Close() {
            Close();
        }

        /// <summary>
        /// Handlers go straight onto the window's Activated event.
        /// </summary>
        event EventHandler IWindowOperations.Activated {
            add { Activated += value; }
            remove { Activated -= value; }
        }
    }
}
