/*
 * Disposable rules control view that exposes its WPF view model.
 */
using System;
using Jalvivex.ClientTerminal.CustomControl.Grid;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    public interface IAlertRulesControlView : IDisposable
    {
        AlertRulesControlWpfViewModel ViewModel { get; }
    }
}
