/*
 * Turns bus subscriptions into tasks. Each helper builds a one-shot BusMessageTaskSource from a
 * header predicate and an optional message predicate, subscribes it, and returns a task. The first
 * matching message completes that task, and the source then unsubscribes itself. SyncSendTask
 * subscribes before sending, and SyncSend blocks up to one second for the reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalvivex.Common.Transport.Bus
{
	public static class BusSyncExtensions
	{
		public static TIn SyncSend<TOut, TIn>(this IBus bus, TOut message, IDictionary<string, string[]> headers)
			where TOut : class
			where TIn : class
		{
			var task = SyncSendTask<TOut, TIn>(bus, message, headers);
			// The wait lasts one second and then throws; the source stays subscribed until a
			// matching message arrives.
			if (!task.Wait(1000))
			{
				throw new TimeoutException("Waiting for message type " + typeof (TIn) + " failed");
			}
			if (task.Status != TaskStatus.RanToCompletion)
			{
				return null;
			}
			return task.Result;
		}

		public static Task<TIn> WaitMessageTo<TIn>(this IBus bus, string receiver)
			where TIn : class
		{
			return WaitMessageTo<TIn>(bus, receiver, (Predicate<TIn>)null);
		}


		public static Task<TIn> WaitMessageTo<TIn>(this IBus bus, string receiver, Predicate<TIn> messageMatcher)
			where TIn : class
		{
			var source = new BusMessageTaskSource<TIn>(bus, h => h.IsTo(receiver), messageMatcher);
			return source.Subscribe();
		}

		public static Task<TMessage> WaitMessageFrom<TMessage>(this IBus bus, string originator, Predicate<TMessage> messageMatcher) where TMessage : class
		{
			var source = new BusMessageTaskSource<TMessage>(bus, h => h.IsFrom(originator), messageMatcher);
			return source.Subscribe();
		}

		public static Task<TMessage> WaitMessageFrom<TMessage>(this IBus bus, string originator) where TMessage : class
		{
			var source = new BusMessageTaskSource<TMessage>(bus, h => h.IsFrom(originator), null);
			return source.Subscribe();
		}

		public static Task<TIn> WaitFor<TIn>(this IBus bus, Predicate<IDictionary<string, string[]>> predicate)
			where TIn : class
		{
			var source = new BusMessageTaskSource<TIn>(bus, predicate, null);
			return source.Subscribe();			
		}

		public static Task<TIn> WaitFor<TIn>(this IBus bus)
			where TIn : class
		{
			// The cast selects the header-predicate overload; accepting every header set means the
			// first TIn message from any origin completes the task.
			return WaitFor<TIn>(bus, (IDictionary<string, string[]> h) => true);
		}

		public static Task<TIn> WaitFor<TIn>(this IBus bus, Predicate<TIn> messageMatcher)
			where TIn : class
		{
			var source = new BusMessageTaskSource<TIn>(bus, h => true, messageMatcher);
			return source.Subscribe();
		}

        public static Task<TIn> SyncSendTask<TOut, TIn>(this IBus bus, TOut message, IDictionary<string, string[]> headers)
            where TOut : class
            where TIn : class
        {
            // A reply is recognised by a from header equal to the request's to header: a send to
            // "svcA" waits for a message from "svcA". headers["to"][0] is read inside the lambda,
            // so it is evaluated when messages arrive, not at this call.
            var source = new BusMessageTaskSource<TIn>(bus, h => h.IsFrom(headers["to"][0]), null);
            var task = source.Subscribe();
            // Sending only after subscribing ensures a reply delivered during Send is still
            // caught.
            bus.Send(message, headers);
            return task;
        }
		
		/// <summary>
		/// Single-use adapter that completes a TaskCompletionSource from the first message passing
		/// both predicates.
		/// </summary>
		private class BusMessageTaskSource<TMessage> : IMessageHandler<TMessage> where TMessage : class
		{
			private readonly IBus bus;
			private readonly Predicate<IDictionary<string, string[]>> incomingMatcher;
			private readonly Predicate<TMessage> messageMatcher;
			private TaskCompletionSource<TMessage> result;

			public BusMessageTaskSource(IBus bus, Predicate<IDictionary<string, string[]>> incomingMatcher, Predicate<TMessage> messageMatcher)
			{
				this.bus = bus;
				this.incomingMatcher = incomingMatcher;
				this.messageMatcher = messageMatcher;
			}

			public Task<TMessage> Subscribe()
			{
				// Each source can subscribe only once; a second call throws.
				if (result != null)
				{
					throw new InvalidOperationException("Already subscribed");
				}

				result = new TaskCompletionSource<TMessage>();
				bus.Subscribe(this, incomingMatcher);

				return result.Task;
			}

			void IMessageHandler<TMessage>.Handle(TMessage message, IDictionary<string, string[]> headers)
			{
				// A message that fails messageMatcher is ignored, and the source stays subscribed
				// for the next one.
				if (messageMatcher == null || messageMatcher(message))
				{
					result.SetResult(message);
					// Unsubscribes with the same predicate instance it subscribed with.
					bus.Unsubscribe(this, incomingMatcher);
				}
			}
		}
	}
}
