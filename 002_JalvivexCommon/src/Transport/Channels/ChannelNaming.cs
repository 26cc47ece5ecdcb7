/*
 * Derives channel names by putting a prefix before a login, and reverses this for auth channels:
 * with AuthPrefix "auth.", GetAuthChannelName("bob") gives "auth.bob" and GetLoginFromChannelName
 * returns "bob".
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.Common.Transport.Channels
{
	public class ChannelNaming : IChannelNaming
	{
		public ChannelNaming(string newPrefix, string authPrefix, string kickPrefix)
		{
			NewPrefix = newPrefix;
			AuthPrefix = authPrefix;
			KickPrefix = kickPrefix;
		}

		public string NewPrefix { get; }
		/// <summary>
		/// The prefix text itself is read as regex syntax, followed by ".*".
		/// </summary>
		public string NewPrefixPattern => NewPrefix + ".*";

		public string AuthPrefix { get; }
		public string KickPrefix { get; }

		public string AuthPrefixPattern => AuthPrefix + ".*";


		public virtual string GetIncomingChannel(IDictionary<string, string[]> headers)
		{
			return BusPredicates.From(headers);
		}

		public string GetAuthChannelName(string login)
		{
			return AuthPrefix + login;
		}

        public bool IsAuthChannel(string name)
		{
			// A null name throws.
			return name.StartsWith(AuthPrefix);
		}

		public string GetLoginFromChannelName(string name)
		{
			// Returns null for names outside the auth prefix, which ExtractLogin turns into an
			// exception.
			if (!IsAuthChannel(name))
				return null;
			return name.Substring(AuthPrefix.Length);
		}

        public string GetKickChannelNameByLogin(string login)
		{
			return KickPrefix + login;
		}
	}
}
