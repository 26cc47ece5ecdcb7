/*
 * Holds a clock's display string and ExchangeTime value; the properties are virtual so the
 * intercepting proxy can wrap their setters.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Time;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    using Castle.Core;

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class ClockModel : AutoNotifyBaseClass
    {
        public virtual string CurrentValue { get; set; }

        public virtual ExchangeTime CurrentType { get; set; }
    }
}
