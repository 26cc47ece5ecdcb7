/*
 * WPF code-behind for the Info Panel: it owns the view model, created with a dispatcher provider
 * wrapping this control's Dispatcher, and exposes three dependency properties, Message, Borrow and
 * Uptick, with defaults null, null and false.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using ApplicationWrapper = Jalvivex.ClientTerminal.Framework.Wpf.App.ApplicationWrapper;

#endregion

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public partial class InfoPanelControlWpfView : System.IDisposable
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(SendOrderMessage), typeof(InfoPanelControlWpfView), new UIPropertyMetadata(null));

        /// <summary>
        /// Registered as a nullable BorrowState, so the default null is a valid value and the
        /// getter's cast to BorrowState? always succeeds on it.
        /// </summary>
        public static readonly DependencyProperty BorrowProperty =
            DependencyProperty.Register("Borrow", typeof(BorrowState?), typeof(InfoPanelControlWpfView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty UptickProperty =
            DependencyProperty.Register("Uptick", typeof(bool), typeof(InfoPanelControlWpfView), new UIPropertyMetadata(false));

        private readonly InfoPanelControlWpfViewModel viewModel;

        public InfoPanelControlWpfView()
        {
            // The view model is built before InitializeComponent, so ViewModel is already non-null
            // while the XAML is being loaded.
            viewModel = InfoPanelControlWpfViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public InfoPanelControlWpfViewModel ViewModel
        {
            get { return viewModel; }
        }

        public SendOrderMessage Message
        {
            get { return (SendOrderMessage) GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public BorrowState? Borrow
        {
            get { return (BorrowState?) GetValue(BorrowProperty); }
            set { SetValue(BorrowProperty, value); }
        }

        public bool Uptick
        {
            get { return (bool) GetValue(UptickProperty); }
            set { SetValue(UptickProperty, value); }
        }

        /// <summary>
        /// Virtual so derived views can add cleanup; here it only disposes the view model, which
        /// the presenter triggers from HandleViewDestroyed.
        /// </summary>
        public virtual void Dispose()
        {
            viewModel.Dispose();
        }
    }
}
