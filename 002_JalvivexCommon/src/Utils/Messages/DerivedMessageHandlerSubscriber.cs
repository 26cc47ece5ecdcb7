/*
 * Lets one handler written for a base message type receive every concrete protobuf message type
 * that derives from it. Create finds those types by reflection over the base type's assembly. For
 * each one it builds a cast adapter that subscribes under the concrete type and forwards to the
 * base handler. Subscribe and Unsubscribe then just fan out to all adapters in the order they were
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;

namespace Jalvivex.Common.Utils.Messages
{
    public class DerivedMessageHandlerSubscriber : IBusSubscriber
    {
        private readonly IList<IBusSubscriber> derivedSubscribers;

        private DerivedMessageHandlerSubscriber(IList<IBusSubscriber> derivedSubscribers)
        {
            this.derivedSubscribers = derivedSubscribers;
        }

        /// <summary>
        /// For example, a handler for a base type with two attributed concrete subclasses produces
        /// two adapters, each of which calls the same handler.
        /// </summary>
        public static DerivedMessageHandlerSubscriber Create<T>(IMessageHandler<T> handler)
        {
            // Activator passes the handler as the single constructor argument, which matches
            // MessageHandlerCastSubscriber's only constructor.
            return new DerivedMessageHandlerSubscriber(GetDerivedMessageHandlerTypes(typeof(T))
                .Select((Type messageHandlerType) => (IBusSubscriber)Activator.CreateInstance(messageHandlerType, handler))
                .ToList());
        }

        private static IEnumerable<Type> GetDerivedMessageHandlerTypes(Type baseMessageType)
        {
            // Each found type becomes a closed MessageHandlerCastSubscriber<base, derived>. The
            // TDerived : class, TBase constraint holds because only classes assignable to the base
            // pass the filter.
            return GetProtoBufMessagesFromAssembly(baseMessageType)
                .Select((derivedMessageType) => typeof(MessageHandlerCastSubscriber<,>).MakeGenericType(baseMessageType, derivedMessageType));
        }

        private static IEnumerable<Type> GetProtoBufMessagesFromAssembly(Type baseMessageType)
        {
            // Only the assembly that defines the base type is searched. IsAssignableFrom includes
            // the base type itself, so an attributed base class also gets an adapter. Abstract
            // classes pass IsClass and are kept if they carry the attribute.
            return Assembly.GetAssembly(baseMessageType).GetTypes()
                .Where(baseMessageType.IsAssignableFrom)
                .Where(type => type.IsClass)
                .Where(IsProtoBufMessage);
        }

        private static bool IsProtoBufMessage(Type messageType)
        {
            // The attribute is looked up with inherit false, so each derived class must declare
            // ProtoBufMessage itself to be picked up.
            return messageType.GetCustomAttributes(typeof(ProtoBufMessageAttribute), false).Length > 0;
        }

        /// <summary>
        /// If no derived types were found, this does nothing.
        /// </summary>
        public void Subscribe(IBus bus)
        {
            foreach (IBusSubscriber subscriber in derivedSubscribers)
            {
                subscriber.Subscribe(bus);
            }
        }

        public void Subscribe(IBus bus, Predicate<IDictionary<string, string[]>> predicate)
        {
            foreach (IBusSubscriber subscriber in derivedSubscribers)
            {
                subscriber.Subscribe(bus, predicate);
            }
        }

        public void Unsubscribe(IBus bus)
        {
            foreach (IBusSubscriber subscriber in derivedSubscribers)
            {
                subscriber.Unsubscribe(bus);
            }
        }

        public void Unsubscribe(IBus bus, Predicate<IDictionary<string, string[]>> predicate)
        {
            foreach (IBusSubscriber subscriber in derivedSubscribers)
            {
                subscriber.Unsubscribe(bus, predicate);
            }
        }
    }

    /// <summary>
    /// Adapter that acts as a handler for one concrete TDerived. It passes each message, unchanged,
    /// to the TBase handler, since TDerived converts implicitly to TBase.
    /// </summary>
    internal class MessageHandlerCastSubscriber<TBase, TDerived> : IBusSubscriber, IMessageHandler<TDerived>
        where TDerived : class, TBase
    {
        private readonly IMessageHandler<TBase> baseHandler;

        public MessageHandlerCastSubscriber(IMessageHandler<TBase> baseHandler)
        {
            this.baseHandler = baseHandler;
        }

        public void Handle(TDerived message, IDictionary<string, string[]> headers)
        {
            baseHandler.Handle(message, headers);
        }

        public void Subscribe(IBus bus)
        {
            // The adapter registers itself, not the base handler, so the bus calls Handle here
            // with the concrete type.
            bus.Subscribe<TDerived>(this);
        }

        public void Subscribe(IBus bus, Predicate<IDictionary<string, string[]>> predicate)
        {
            bus.Subscribe(this, predicate);
        }

        public void Unsubscribe(IBus bus)
        {
            // The adapter unsubscribes with the same instance it registered, so a
            // DerivedMessageHandlerSubscriber must be unsubscribed through the same object that
            // subscribed it.
            bus.Unsubscribe<TDerived>(this);
        }

        public void Unsubscribe(IBus bus, Predicate<IDictionary<string, string[]>> predicate)
        {
            bus.Unsubscribe(this, predicate);
        }
    }
}
