/*
 * Fans one message out to every delegate on AllHandlers and reports whether any of them set the
 * shared handled flag.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace Jalvivex.Common.Transport.Bus
{
	internal class BusSuperHandler<TMessage> : IBusSuperHandler
	{
		private readonly Logger logger = LogManager.GetCurrentClassLogger();
		public event BusMessageHandlerEx<TMessage> AllHandlers;
		public bool HandleMessage(TMessage message, IDictionary<string, string[]> headers)
		{
			var anyoneHandled = false;
			// The local copy keeps a concurrent unsubscribe between the null check and the call
			// from leaving ev null.
			var ev = AllHandlers;
			if (ev != null)
			{
				try
				{
					ev(message, headers, ref anyoneHandled);
				}
				catch (Exception ex)
				{
					// A throwing handler stops the rest of the chain, and the flag keeps whatever
					// earlier handlers set.
					logger.Error(ex, "Unhandled exception while handling {0} message ({1}) [{2}] to the bus", typeof (TMessage).Name, message, headers.FormatToString());
				}
			}
			return anyoneHandled;
		}

		public bool HandleMessageObject(object message, IDictionary<string, string[]> headers)
		{
			// The cast sits outside the try, so a message of another type throws
			// InvalidCastException to the caller.
			return HandleMessage((TMessage) message, headers);
		}
	}
}
