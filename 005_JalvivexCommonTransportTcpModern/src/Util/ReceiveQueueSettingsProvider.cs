/*
 * Adapts an IReceiveQueueSettingsProvider to the settings MessageQueue reads, querying the wrapped
 * provider on every access.
 */
using System;
using Jalvivex.Common.Transport.Interface.Util;

namespace Jalvivex.Common.Transport.Tcp.Modern2.Util
{
	public class ReceiveQueueSettingsProvider : IMessageQueueSettingsProvider
	{
		private readonly IReceiveQueueSettingsProvider provider;

		public ReceiveQueueSettingsProvider(IReceiveQueueSettingsProvider provider)
		{
			this.provider = provider;
		}

		public MessageQueueOverflowBehavior Behavior
		{
			get
			{
				switch (provider.ReceiveQueueOverflowBehavior)
				{
					// Ignore and CloseSocket both become Notify, so the queue still takes the
					// message and reports false. An unmapped value throws
					// ArgumentOutOfRangeException.
					case ReceiveQueueOverflowBehavior.Ignore:
						return MessageQueueOverflowBehavior.Notify;
					case ReceiveQueueOverflowBehavior.DiscardSilently:
						return MessageQueueOverflowBehavior.DiscardAdded;
					case ReceiveQueueOverflowBehavior.RetireOldMessages:
						return MessageQueueOverflowBehavior.RetireOldMessages;
					case ReceiveQueueOverflowBehavior.ClearQueue:
						return MessageQueueOverflowBehavior.ClearQueue;
					case ReceiveQueueOverflowBehavior.CloseSocket:
						return MessageQueueOverflowBehavior.Notify;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public int MaximumSize
		{
			// Zero or less leaves MessageQueue unbounded.
			get { return provider.MaxReceiveQueueLength; }
		}
	}
}
