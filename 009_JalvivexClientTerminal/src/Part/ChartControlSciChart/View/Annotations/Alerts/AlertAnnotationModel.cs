/*
 * Holds the alert rule behind a chart annotation and its condition's display name; the properties
 * are virtual so the interceptor named in the attribute can wrap them.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts {
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class AlertAnnotationModel : AutoNotifyBaseClass {
		public virtual AlertRule Rule { get; protected set; }

		public virtual string FormattedCondition { get; protected set; }

		public virtual LocalizedString FormattableTrigger => Strings.T("Last Price");

		public void Update(AlertRule rule)
		{
			Rule = rule;

			// A null rule is still stored, but FormattedCondition keeps whatever value it had
			// before.
			if(Rule == null)
			{
				return;
			}

			FormattedCondition = DisplayNameUtils.GetEnumValueDisplayName(Rule.Condition);
		}
	}
}
