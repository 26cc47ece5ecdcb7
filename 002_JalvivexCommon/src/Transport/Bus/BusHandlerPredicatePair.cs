using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus
{
    /// <summary>
    /// Key of a handler subscribed with a predicate: two pairs are equal when both delegates are
    /// equal, so unsubscribing with the same method and predicate finds the subscription.
    /// </summary>
    internal sealed record BusHandlerPredicatePair<T>(BusMessageHandler<T> Handler, Predicate<IDictionary<string, string[]>> Predicate);
}
