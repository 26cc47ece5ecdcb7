/*
 * Shows one alert rule as a draggable price line. Construction creates the line and an
 * auto-notifying model, then Update copies the rule into the model and moves the line to the
 * rule's target value.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.PriceLine;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts
{
    /// <summary>
    /// Line of one alert rule at its target value.
    /// </summary>
    public class AlertAnnotationViewModel : PriceLineViewModel
    {
        public AlertAnnotationViewModel(AlertRule rule) : base(new AlertAnnotation())
        {
            // The model must exist before Update runs, because Update writes into it.
            Model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<AlertAnnotationModel>();
            Update(rule);
        }

        public AlertAnnotationModel Model { get; }

        public IWindowManager WindowManager { get; set; }

        public void Update(AlertRule rule)
        {
            Model.Update(rule);
            Draw(rule.TargetValue);
        }
    }
}
