using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus
{
    /// <summary>
    /// An object that registers its own handlers on a bus (see BusExtensions).
    /// </summary>
    public interface IBusSubscriber
    {
        void Subscribe(IBus bus);

        void Subscribe(IBus bus, Predicate<IDictionary<string, string[]>> predicate);

        void Unsubscribe(IBus bus);

        void Unsubscribe(IBus bus, Predicate<IDictionary<string, string[]>> predicate);
    }
}
