/*
 * UI-side alert annotations: one is added from an alert rule, then updated or removed through its
 * view model, or all are cleared.
 */
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts
{
    public interface IAlertsAnnotationBlockUi
    {
        void ClearAnnotations();

        void UpdateAnnotation(AlertAnnotationViewModel viewModel, AlertRule rule);

        void RemoveAnnotation(AlertAnnotationViewModel viewModel);

        void AddAnnotation(AlertRule rule);
    }
}
