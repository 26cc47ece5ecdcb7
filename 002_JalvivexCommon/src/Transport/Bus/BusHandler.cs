/*
 * Wraps a caller's handler into the ref-flag delegate form and attaches it to an owning super
 * handler's AllHandlers event as soon as it is constructed. Both public constructors lead to the
 * private one; they differ only in whether a header predicate gates the call. Deregister detaches
 * the same stored delegate, so an instance stays live from construction until Deregister.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus
{
	internal class BusHandler<TMessage>
	{
		private readonly BusSuperHandler<TMessage> owner;
		private readonly BusMessageHandlerEx<TMessage> compiled;

		public BusHandler(BusMessageHandler<TMessage> handler, BusSuperHandler<TMessage> owner)
			: this((TMessage message, IDictionary<string, string[]> headers, ref bool handled) =>
			{
				handler(message, headers);
				// The flag is set only after the handler returns normally, so a handler that
				// throws never marks the message handled.
				handled = true;
			}, owner)
		{
		}

		/// <summary>
		/// Messages whose headers fail the predicate are skipped and do not count as handled.
		/// </summary>
		public BusHandler(BusMessageHandler<TMessage> handler, Predicate<IDictionary<string, string[]>> predicate, BusSuperHandler<TMessage> owner)
			: this((TMessage message, IDictionary<string, string[]> headers, ref bool handled) =>
			{
				if (!predicate(headers))
					return;
				handler(message, headers);
				handled = true;
			}, owner)
		{
		}

		private BusHandler(BusMessageHandlerEx<TMessage> handler, BusSuperHandler<TMessage> owner)
		{
			this.owner = owner;
			compiled = handler;
			// Keeping this exact delegate in compiled is what lets Deregister remove it from the
			// event later.
			owner.AllHandlers += compiled;
		}

		public void Deregister()
		{
			owner.AllHandlers -= compiled;
		}
	}
}
