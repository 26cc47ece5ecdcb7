using System;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    /// <summary>
    /// Interaction logic for OpenWindowParametersEditor.xaml
    /// </summary>
    public partial class OpenWindowParametersEditor : UserControl, IDisposable
    {
        public OpenWindowParametersEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null with no change callback, so setting it does not update the picker by
        /// itself.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ParametersProperty =
            System.Windows.DependencyProperty.Register(nameof(Parameters), typeof(OpenWindowWithSpecifiedTickerCommandParameters), typeof(OpenWindowParametersEditor), new System.Windows.PropertyMetadata(null, null));

        public OpenWindowWithSpecifiedTickerCommandParameters Parameters
        {
            get { return (OpenWindowWithSpecifiedTickerCommandParameters)GetValue(ParametersProperty); }
            set { SetValue(ParametersProperty, value); }
        }

        public void Dispose()
        {
            // The picker is created from the XAML, so this editor owns it and releases it here.
            TickerComboBox.Dispose();
        }
    }
}
