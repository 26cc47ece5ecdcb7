/*
 * Subscribes itself on the bus with the given predicate during construction and unsubscribes with
 * that same predicate in Dispose; subclasses only implement Handle.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
	public abstract class BaseProxyHandler<T>: IMessageHandler<T>, IDisposable where T: class
	{
		private readonly IBus bus;
		private readonly Predicate<IDictionary<string, string[]>> condition;

		protected BaseProxyHandler(IBus bus, Predicate<IDictionary<string, string[]>> condition)
		{
			this.bus = bus;
			this.condition = condition;
			bus.Subscribe(this, condition);
		}

		public void Dispose()
		{
			bus.Unsubscribe(this, condition);
		}

		public abstract void Handle(T message, IDictionary<string, string[]> headers);
	}
}
