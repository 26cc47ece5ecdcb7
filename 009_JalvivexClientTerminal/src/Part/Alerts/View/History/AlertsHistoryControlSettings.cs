/*
 * Empty abstract base for alerts history settings, marked for the auto-notify property-changed
 * interceptor.
 */
using System.Windows;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class AlertsHistoryControlSettings : AutoNotifyBaseClass
	{
		protected AlertsHistoryControlSettings()
		{

		}
	}
}
