/*
 * An in-process publish/subscribe bus keyed by message type. Each subscribed type gets one
 * BusSuperHandler in superHandlers. Each subscription builds a BusHandler tied to that super
 * handler and records it in handlers under a key, either the delegate or a delegate-predicate
 * pair, so that unsubscribing can find it and deregister it. Send dispatches by the generic type
 * T, while SendObject uses the runtime type. Both then offer the message to object-typed
 * subscribers and log when no subscriber handled it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Jalvivex.Common.Transport.Bus
{
	public class SimpleBus : IBus
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// For key type T, the value is a BusSuperHandler&lt;T&gt;, and the casts in Send,
		/// CallObjectHandlers and Subscribe rely on that pairing.
		/// </summary>
		private readonly ConcurrentDictionary<Type, object> superHandlers = new ConcurrentDictionary<Type, object>();
		private readonly ConcurrentDictionary<object, object> handlers = new ConcurrentDictionary<object, object>();
		/// <summary>
		/// Lazily filled cache of whether a type carries BusOptionalAttribute.
		/// </summary>
		private readonly ConcurrentDictionary<Type, bool> optionalTypes = new ConcurrentDictionary<Type, bool>(); 
		
		/// <summary>
		/// Dispatch goes to subscribers of typeof(T), so Send&lt;Base&gt;(derivedInstance) reaches
		/// Base subscribers and not Derived ones.
		/// </summary>
		public virtual void Send<T>(T message, IDictionary<string, string[]> headers) where T : class
		{
			if (CheckNullMessage(message, headers))
				return;
			var messageType = message.GetType();
			var baseMessageType = typeof(T);

			if (baseMessageType != messageType)
			{
				if (!baseMessageType.IsAssignableFrom(messageType))
					throw new InvalidOperationException("[Bus] Message type " + messageType.Name + " is different from generic parameter " + baseMessageType.Name);
			}

			var hasSubscribers = superHandlers.TryGetValue(baseMessageType, out var superHandler);
			// When T is object, this step is skipped because CallObjectHandlers runs the object
			// subscribers next; without the skip they would receive the message twice.
			var busSuperHandler = baseMessageType == typeof(object) ? null : (BusSuperHandler<T>) superHandler;
			var hadHandler = busSuperHandler != null && busSuperHandler.HandleMessage(message, headers);

			BroadcastAndCheckHandled(messageType, message, headers, hasSubscribers, hadHandler);
		}

		public virtual void SendObject(object message, IDictionary<string, string[]> headers)
		{
			if (CheckNullMessage(message, headers))
				return;
			var messageType = message.GetType();

			var hasSubscribers = superHandlers.TryGetValue(messageType, out var superHandler);
			// SendObject has no static type to use, so it calls the super handler through the
			// non-generic IBusSuperHandler interface.
			var busSuperHandler = messageType == typeof(object) ? null : (IBusSuperHandler) superHandler;
			var hadHandler = busSuperHandler != null && busSuperHandler.HandleMessageObject(message, headers);

			BroadcastAndCheckHandled(messageType, message, headers, hasSubscribers, hadHandler);
		}

		private void BroadcastAndCheckHandled(Type messageType, object message, IDictionary<string, string[]> headers, bool hasSubscribers, bool hadHandler)
		{
			CallObjectHandlers(message, headers, ref hasSubscribers, ref hadHandler);
			if (!hadHandler)
				AlertNotHandled(messageType, hasSubscribers, message, headers);
		}

		private void CallObjectHandlers(object message, IDictionary<string, string[]> headers, ref bool hasSubscribers, ref bool hadHandler)
		{
			// Object subscribers see every message after the typed ones, and their results are
			// OR'd into both flags.
			hasSubscribers |= superHandlers.TryGetValue(typeof(object), out var val);
			var objSuperHandler = (BusSuperHandler<object>) val;
			if(objSuperHandler != null)
				hadHandler |= objSuperHandler.HandleMessage(message, headers);
		}

		private static string GetHeaderString(IDictionary<string, string[]> headers)
		{
			// For example, {"to":["a"], "toList":["b","c"]} is rendered as "to:a, toList:[b, c]".
			return string.Join(", ", headers.Keys.Select(hdr => hdr + ":" + (headers[hdr].Length == 1 ? headers[hdr][0] : "[" + string.Join(", ", headers[hdr]) + "]")).ToArray());
		}
		
		private bool CheckNullMessage(object message, IDictionary<string, string[]> headers)
		{
			if (message == null)
			{
				var headerString = GetHeaderString(headers);
				logger.Warn("Message is null. Headers: {0}", headerString);
				return true;
			}
			return false;
		}

		private void AlertNotHandled(Type messageType, bool hasSubscribers, object message, IDictionary<string, string[]> headers)
		{
			// With no subscribers for either the type or object, a plain note is logged. If
			// subscribers exist but none handled the message, the headers are logged too, unless
			// the type is marked BusOptional.
			if (!hasSubscribers)
				logger.Info("No subscribers for message type {0}", messageType);
			else if (!IsTypeBusOptional(messageType))
			{
				var headerString = GetHeaderString(headers);
				logger.Info("No subscribers handled message of type {0} with headers {1}", messageType, headerString);
			}
		}

		public void SendTo<T>(T message, string channelName) where T : class
		{
			Send(message, new Dictionary<string, string[]> {{"to", new[] {channelName}}});
		}

		public virtual void SendObjectTo(object message, string channelName)
		{
			SendObject(message, new Dictionary<string, string[]> {{"to", new[] {channelName}}});
		}

		public void SendToMultiple<T>(T message, string[] names) where T : class
		{
			// An empty name list sends nothing, so it produces no unhandled-message log either.
			if(names.Length==0)
				return;
			
			Send(message, new Dictionary<string, string[]> {{"toList", names}});
		}

		public void SendToMultiple<T>(T message, string namePattern) where T : class
		{
			Send(message, new Dictionary<string, string[]> {{"toPattern", new[] {namePattern}}});
		}

		public void Subscribe<T>(IMessageHandler<T> handler) where T : class
		{
			Subscribe<T>(handler.Handle);
		}

		public void Subscribe<T>(IMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class
		{
			Subscribe<T>(handler.Handle, predicate);
		}

		public void Subscribe<T>(BusMessageHandler<T> handler) where T : class
		{
			Subscribe<T>(
				superHandler => new BusHandler<T>(handler, superHandler),
				handler
				);
		}

		public void Subscribe<T>(BusMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class
		{
			Subscribe<T>(
				superHandler => new BusHandler<T>(handler, predicate, superHandler),
				new BusHandlerPredicatePair<T>(handler, predicate)
				);
		}

		private void Subscribe<T>(Func<BusSuperHandler<T>, BusHandler<T>> handlerFactory, object handlerKey) where T : class
		{
			// GetOrAdd may build a spare BusSuperHandler that is discarded when one is already
			// stored; only the stored instance is used.
			var busSuperHandler = (BusSuperHandler<T>) superHandlers.GetOrAdd(typeof(T), new BusSuperHandler<T>());
			var h = handlerFactory.Invoke(busSuperHandler);

			// On a duplicate key, the newly built handler is deregistered and an exception is
			// thrown; the first subscription remains in handlers.
			if(!handlers.TryAdd(handlerKey, h))
			{
				h.Deregister();
				throw new InvalidOperationException("You can't subscribe the same method more than one time.");
			}
		}

		private bool Unsubscribe<T>(object handlerKey) where T : class
		{
			// A missing key logs a warning and returns false instead of throwing.
			if (!handlers.TryRemove(handlerKey, out var h))
			{
				logger.Warn("Unsubscribing handlerKey = {0} which was not subscribed.", handlerKey);
				return false;
			}
			((BusHandler<T>) h).Deregister();
			return true;
		}

		public bool Unsubscribe<T>(BusMessageHandler<T> handler) where T : class
		{
			return Unsubscribe<T>((object) handler);
		}

		public bool Unsubscribe<T>(BusMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class
		{
			return Unsubscribe<T>(new BusHandlerPredicatePair<T>(handler, predicate));
		}
		
		public bool Unsubscribe<T>(IMessageHandler<T> handler) where T : class
		{
			// A new delegate over handler.Handle equals the one stored by
			// Subscribe(IMessageHandler), because delegate equality compares the target and the
			// method.
			return Unsubscribe(new BusMessageHandler<T>(handler.Handle));
		}

		public bool Unsubscribe<T>(IMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class
		{
			return Unsubscribe(new BusMessageHandler<T>(handler.Handle), predicate);
		}

		private bool IsTypeBusOptional(Type type)
		{
			if(optionalTypes.TryGetValue(type, out var res))
				return res;
			// With inherit set to true, an attribute on a base class also marks derived message
			// types as optional.
			res = type.GetCustomAttributes(typeof(BusOptionalAttribute), true).Length != 0;
			// Concurrent callers may compute the same value; TryAdd keeps the first, and the
			// values are identical.
			optionalTypes.TryAdd(type, res);
			return res;
		}
	}
}
