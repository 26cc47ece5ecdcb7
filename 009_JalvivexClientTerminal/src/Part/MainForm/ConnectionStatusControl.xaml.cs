/*
 * A WPF user control that exposes three bindable dependency properties (connection status, header
 * text and error description), so a parent view can set or bind them. Each CLR property only wraps
 * GetValue/SetValue on its registered field.
 */
using Jalvivex.Common.Auth;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    /// <summary>
    /// Interaction logic for ConnectionStatusControl.xaml
    /// </summary>
    public partial class ConnectionStatusControl : UserControl
    {
        public ConnectionStatusControl()
        {
            // Loads the companion XAML markup. It must run before any named element from that
            // markup is used.
            InitializeComponent();
        }

        /// <summary>
        /// Unset instances report default(ServerConnectionStatus).
        /// </summary>
        public static readonly DependencyProperty ConnectionStatusProperty =
            DependencyProperty.Register("ConnectionStatus", typeof(ServerConnectionStatus), typeof(ConnectionStatusControl), new PropertyMetadata(default(ServerConnectionStatus)));

        /// <summary>
        /// Data binding and styles set the dependency property directly and bypass this setter, so
        /// logic added here would not run for bound values.
        /// </summary>
        public ServerConnectionStatus ConnectionStatus
        {
            get => (ServerConnectionStatus)GetValue(ConnectionStatusProperty);
            set => SetValue(ConnectionStatusProperty, value);
        }

        /// <summary>
        /// Defaults to null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ConnectionStatusControl), new PropertyMetadata(null));

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Defaults to null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty ErrorDescriptionProperty =
            DependencyProperty.Register("ErrorDescription", typeof(string), typeof(ConnectionStatusControl), new PropertyMetadata(null));

        public string ErrorDescription
        {
            get => (string)GetValue(ErrorDescriptionProperty);
            set => SetValue(ErrorDescriptionProperty, value);
        }
    }
}
