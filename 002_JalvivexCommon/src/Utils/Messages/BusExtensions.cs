/*
 * Lets subscription be written from the bus side, as bus.Subscribe(subscriber). Each call forwards
 * to the subscriber's own method with the same bus and predicate.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;

namespace Jalvivex.Common.Utils.Messages
{
    public static class BusExtensions
    {
        public static void Subscribe(this IBus bus, IBusSubscriber subscriber)
        {
            subscriber.Subscribe(bus);
        }

        /// <summary>
        /// The predicate over message headers (name to values) is passed through unchanged, and the
        /// subscriber decides how to apply it.
        /// </summary>
        public static void Subscribe(this IBus bus, IBusSubscriber subscriber, Predicate<IDictionary<string, string[]>> predicate)
        {
            subscriber.Subscribe(bus, predicate);
        }

        public static void Unsubscribe(this IBus bus, IBusSubscriber subscriber)
        {
            subscriber.Unsubscribe(bus);
        }

        public static void Unsubscribe(this IBus bus, IBusSubscriber subscriber, Predicate<IDictionary<string, string[]>> predicate)
        {
            subscriber.Unsubscribe(bus, predicate);
        }
    }
}
