/*
 * Defines a read-only alert: the ticker it watches, its trigger, condition, target value,
 * category, notification type and a free-text description. The shorter constructor generates a new
 * Guid and forwards to the full one, which accepts an existing id so a rule can be recreated with
 * the same identity.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.Alerts.Models
{
    public class AlertRule
    {
        public AlertRule(string ticker, AlertTrigger trigger, AlertCondition condition, double targetValue, AlertCategory category, AlertNotificationType notificationType, string description)
            : this(Guid.NewGuid(), ticker, trigger, condition, targetValue, category, notificationType, description)
        {
        }

        public AlertRule(Guid id, string ticker, AlertTrigger trigger, AlertCondition condition, double targetValue, AlertCategory category, AlertNotificationType notificationType, string description)
        {
            this.Id = id;
            this.Ticker = ticker;
            this.Trigger = trigger;
            this.Condition = condition;
            this.TargetValue = targetValue;
            this.Category = category;
            this.NotificationType = notificationType;
            this.Description = description;
        }

        /// <summary>
        /// ToString is the only override here, so two instances compare by reference, not by Id.
        /// </summary>
        public Guid Id { get; }

        public string Ticker { get; }

        public AlertTrigger Trigger { get; }

        public AlertCondition Condition { get; }

        public double TargetValue { get; }

        public AlertCategory Category { get; }
        
        public AlertNotificationType NotificationType { get; }

        public string Description { get; }

        public override string ToString()
        {
            // Fields appear as semicolon-separated Key=Value pairs in a fixed order, with
            // Description last and written as is.
            return $"Id={Id};Ticker={Ticker};Trigger={Trigger};Condition={Condition};TargetValue={TargetValue};Category={Category};NotificationType={NotificationType};Description={Description}";
        }
    }
}
