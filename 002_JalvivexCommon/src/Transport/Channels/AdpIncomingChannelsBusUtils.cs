/*
 * Recognises authenticated incoming channels and extracts logins from them through an injected
 * IChannelNaming.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.Common.Transport.Channels
{
	public class AdpIncomingChannelsBusUtils
	{
		private readonly IChannelNaming channelNaming;
        
        public AdpIncomingChannelsBusUtils(IChannelNaming userChannelNaming)
        {
			channelNaming = userChannelNaming;
        }

        public bool IsFromAuthenticated(IDictionary<string, string[]> headers)
		{
			// With ChannelNaming the pattern is AuthPrefix followed by ".*", matched
			// case-insensitively anywhere in the from header.
			return BusPredicates.FromMatches(channelNaming.AuthPrefixPattern, headers);
		}

		/// <summary>
		/// Throws instead of returning null: for a null channel as unknown, and for a name that
		/// yields no login as non-authenticated.
		/// </summary>
		public string ExtractLogin(string incomingChannel)
		{
			if (incomingChannel == null)
				throw new InvalidOperationException("Message from unknown channel");

			var login = channelNaming.GetLoginFromChannelName(incomingChannel);

			if (login == null)
				throw new InvalidOperationException("Message from non-authenticated channel " + incomingChannel);

			return login;
		}
	}
}
