/*
 * Sends bus messages to or from one server channel only while a logged-in flag is set;
 * OnServerLoggedInChanged sets the flag for the configured channel and ignores others, and sends
 * made while the flag is clear are logged and dropped.
 */
using System.Threading;
using Jalvivex.Common.Transport.Bus;
using NLog;

namespace Jalvivex.ClientApi.Auth
{
	public class LoggedInBusSender
	{
		public LoggedInBusSender(IBus bus, string specificChannelName)
		{
			_bus = bus;
			_specificChannelName = specificChannelName;
			_generalChannelName = ChannelNames.GeneralChannelName(_specificChannelName);
		}

		public void OnServerLoggedInChanged(string specificChannelName, bool loggedIn)
		{
			if (specificChannelName != _specificChannelName)
			{
				Logger.Error("Can't handle change of server status for '{0}' channel to logged in = {1} - expected '{2}' channel", specificChannelName, loggedIn, _specificChannelName);
				return;
			}
			// The flag is an int changed through Interlocked so status updates and sends on
			// different threads see a consistent value.
			Interlocked.Exchange(ref _isLoggedIn, loggedIn ? 1 : 0);
		}

		private bool CanSend()
		{
			// CompareExchange with 0 and 0 never changes the value and serves as an atomic read.
			return Interlocked.CompareExchange(ref _isLoggedIn, 0, 0) != 0;
		}

		public void SendTo<T>(T message) where T : class
		{
			if (!CanSend())
			{
				Logger.Warn("Can't send {0} message to {1} channel - client is not logged in to server", message.GetType(), _specificChannelName);
				return;
			}
			_bus.SendTo(message, _specificChannelName);
		}

		public void SendFrom<T>(T message) where T : class
		{
			// The From header names the general channel derived from the specific one; it is built
			// before the check so the warning can print it.
			var headers = BusHeadersBuilder.FromHeader(_generalChannelName);
			if (!CanSend())
			{
				Logger.Warn("Can't send {0} message with {1} headers - client is not logged in to server", message.GetType(), headers.FormatToString());
				return;
			}
			_bus.Send(message, headers);
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IBus _bus;
		private readonly string _specificChannelName;
		private readonly string _generalChannelName;
		private int _isLoggedIn;
	}
}
