/*
 * Immutable description of a server endpoint (address, port, byte order, login and capabilities),
 * with a converter from the discovery ServerInfo message.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Jalvivex.Common.Transport.Tcp.Messages.Discovery;
using Jalvivex.Common.Utils.Extensions;


namespace Jalvivex.ClientApi.Auth
{
	public class ReadOnlyServerInfo
	{
		public ReadOnlyServerInfo(string address, int port, bool useBigEndian, IList<string> capabilities, string serverLogin)
		{
			Address = address;
			Port = port;
			UseBigEndian = useBigEndian;
			ServerLogin = serverLogin;
			// Capabilities is a read-only wrapper over the given list, and a null list stays null.
			Capabilities = capabilities == null ? null : new ReadOnlyCollection<string>(capabilities);
		}

		/// <summary>
		/// Lets derived types copy another instance's values.
		/// </summary>
		protected ReadOnlyServerInfo(ReadOnlyServerInfo otherInfo)
			: this(otherInfo.Address, otherInfo.Port, otherInfo.UseBigEndian, otherInfo.Capabilities, otherInfo.ServerLogin)
		{
		}

		public string Address { get; }

		public int Port { get; }

		public bool UseBigEndian { get; }

		public ReadOnlyCollection<string> Capabilities { get; }

		public string ServerLogin { get; }

		public override string ToString()
		{
			return $"{Address}:{Port}(UseBigEndian={UseBigEndian},ServerLogin={ServerLogin},Capabilities={Capabilities.SafeSurroundAndJoin(", ", "[", "]")})";
		}
	}

	public static class ServerInfoExtentions
	{
		public static ReadOnlyServerInfo ToDomain(this ServerInfo serverInfo)
		{
			// A null message converts to null instead of throwing.
			if (serverInfo == null)
			{
				return null;
			}
			return new ReadOnlyServerInfo(serverInfo.Address, serverInfo.Port, serverInfo.UseBigEndian, serverInfo.Capabilities, serverInfo.ServerLogin);
		}
	}
}
