/*
 * Observer contract with two parameterless calls, HandleLoaded and ActivateView.
 */
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public interface IAlertTablesFormObserver
    {
        void HandleLoaded();

        void ActivateView();
    }
}
