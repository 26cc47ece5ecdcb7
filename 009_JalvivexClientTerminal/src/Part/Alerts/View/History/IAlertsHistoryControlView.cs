/*
 * Disposable history control view that exposes its WPF view model through ViewModel.
 */
using System;
using Jalvivex.ClientTerminal.CustomControl.Grid;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
    public interface IAlertsHistoryControlView : IDisposable
    {
        AlertsHistoryControlWpfViewModel ViewModel { get; }
    }
}
