/*
 * An empty settings type for the rules control; its attribute only sets up intercepted change
 * notification.
 */
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class AlertRulesControlSettings : AutoNotifyBaseClass
    {
    }
}
