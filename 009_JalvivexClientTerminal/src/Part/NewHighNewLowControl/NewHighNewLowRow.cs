/*
 * Holds one grid row for a filter hit: the symbol with its price, today's volume, today's
 * volatility and average volume. The properties are virtual so the auto-notify interceptor can
 * raise change notifications.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class NewHighNewLowRow : AutoNotifyBaseClass
    {
        public virtual string Symbol { get; set; }

        public virtual decimal Price { get; set; }

        public virtual decimal TodayVolume { get; set; }

        public virtual decimal TodayVolatility { get; set; }

        public virtual decimal AverageVolume { get; set; }
    }
}
