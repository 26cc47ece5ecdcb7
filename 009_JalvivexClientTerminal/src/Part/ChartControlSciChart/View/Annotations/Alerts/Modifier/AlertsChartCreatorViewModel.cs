/*
 * Holds the state behind the alert creator view and turns it into a new alert rule.
 * AlertsCreatorModifier writes Ticker, TriggeredValue and IsBlue as the pointer moves.
 * CreateCommand is built around this instance, and CreateAlert adds the finished rule to storage.
 */
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    public class AlertsChartCreatorViewModel : AutoNotifyBaseClass, IAlertsChartCreatorViewModelBg, IAlertsChartCreatorViewModelUi
    {
        private readonly IDispatcherProvider _uiDispatcher;
        private readonly IAlertRulesStorage _storage;

        public AlertsChartCreatorViewModel(
            IDispatcherProvider uiDispatcher,
            IAlertRulesStorage storage)
        {
            _uiDispatcher = uiDispatcher;
            _storage = storage;

            // IsBlue starts true until the modifier compares the pointer value with the latest
            // price.
            IsBlue = true;
            CreateCommand = new AlertsChartCreatorCommand(this);
        }

        public static AlertsChartCreatorViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<AlertsChartCreatorViewModel, IAlertsChartCreatorViewModelUi, IAlertsChartCreatorViewModelBg>(uiDispatcher, null);
        }

        public double TriggeredValue { get; set; }
        public virtual double PriceValue { get; set; }

        public string Ticker { get; set; }

        public virtual bool IsBlue { get; set; }

        public AlertsChartCreatorCommand CreateCommand { get; protected set; }

        public void CreateAlert(AlertCategory category)
        {
            // Blue rules get MoreOrEquals and all other categories get LessOrEquals against
            // TriggeredValue; for example, at 102 a Blue rule is "last price at or above 102".
            // Every rule watches LastPrice, notifies with a message box and a sound, and has an
            // empty description. PriceValue plays no part here.
            var alert = new AlertRule(Ticker, AlertTrigger.LastPrice,
                category == AlertCategory.Blue ? AlertCondition.MoreOrEquals : AlertCondition.LessOrEquals,
                TriggeredValue, category, AlertNotificationType.MessageBox | AlertNotificationType.Sound, string.Empty);
            _storage.AddRule(alert);
        }
    }
}
