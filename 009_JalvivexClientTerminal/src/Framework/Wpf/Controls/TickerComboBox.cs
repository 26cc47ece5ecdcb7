using Jalvivex.ClientTerminal.Part.TickerPanel;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
    /// <summary>
    /// Ticker input box placed in forms: the ticker panel view itself, handed to its presenter
    /// through TickerPanelView.
    /// </summary>
    public class TickerComboBox : TickerPanelWpfView
    {
        public ITickerPanelView TickerPanelView => this;
    }
}
