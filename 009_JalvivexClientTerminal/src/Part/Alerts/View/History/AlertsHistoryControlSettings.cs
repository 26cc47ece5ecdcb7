using System.Windows;
using Jalvivex.ClientTerminal.CustomControl.Clipboard;
using Jalvivex.ClientTerminal.Extensions.TabGroup.Config.Serialization;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Config;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class AlertsHistoryControlSettings : AutoNotifyBaseClass
	{
		/// <summary>
		/// Abstract with a protected constructor, so instances come from a subclass or generated
		/// proxy.
		/// </summary>
		protected AlertsHistoryControlSettings()
		{

		}
	}
}
