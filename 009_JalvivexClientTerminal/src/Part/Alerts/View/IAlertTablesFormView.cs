/*
 * Window view for the alert tables form that also serves as window operations, activatable view
 * and hotkey source. It takes concrete form settings, hands out its concrete rules and history
 * controls, and exposes its view model.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.View.History;
using Jalvivex.ClientTerminal.Part.Alerts.View.Rules;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public interface IAlertTablesFormView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource
    {
        void ApplySettings(AlertTablesFormSettings settings);
        AlertRulesControlWpfView GetRulesControl();
        AlertsHistoryControlWpfView GetHistoryControl();
        AlertTablesFormViewModel ViewModel { get; }
    }
}
