using System;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.CustomControl.Wpf.Controls.AdvancedDataGrid.Column;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    /// <summary>
    /// Rules grid view. Disposing it also ends its view model.
    /// </summary>
    public interface IAlertRulesControlView : IDisposable
    {
        AlertRulesControlWpfViewModel ViewModel { get; }
    }
}
