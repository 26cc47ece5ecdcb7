/*
 * Plain class with no protobuf attributes, carrying a new channel name, a ConnectionFailure reason
 * and an optional description. All three are read-only after construction.
 */
using System;
using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
	public class KickChannelMessage
	{
		public KickChannelMessage(string newChannelName, ConnectionFailure reason, LocalizedString description = null)
		{
			// An empty name is rejected too, but it is still reported as ArgumentNullException.
			if (String.IsNullOrEmpty(newChannelName))
				throw new ArgumentNullException("newChannelName");
			NewChannelName = newChannelName;
			Reason = reason;
			Description = description;
		}

		public string NewChannelName { get; }
		public ConnectionFailure Reason { get; }
		public LocalizedString Description { get; }
	}
}
