using System;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Part.TickerPanel;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    /// <summary>
    /// Interaction logic for OpenWindowParametersEditor.xaml
    /// </summary>
    public partial class OpenWindowParametersEditor : UserControl, IDisposable
    {
        private readonly TickerPanelPresenter tickerPanelPresenter;

        public OpenWindowParametersEditor()
        {
            InitializeComponent();
            // The ticker picked in the box is the one the hotkey opens its window with.
            tickerPanelPresenter = new TickerPanelPresenter(TickerComboBox.TickerPanelView);
            tickerPanelPresenter.TickerChanged += ticker => { if (Parameters != null) Parameters.Ticker = ticker; };
        }

        /// <summary>
        /// Defaults to null; the picker shows the ticker of the parameters set here.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ParametersProperty =
            System.Windows.DependencyProperty.Register(nameof(Parameters), typeof(OpenWindowWithSpecifiedTickerCommandParameters), typeof(OpenWindowParametersEditor),
                new System.Windows.PropertyMetadata(null, (d, e) => ((OpenWindowParametersEditor)d).tickerPanelPresenter.SetTicker(((OpenWindowWithSpecifiedTickerCommandParameters)e.NewValue)?.Ticker)));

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
