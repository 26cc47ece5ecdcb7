using System;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientApi.Auth
{
	/// <summary>
	/// A client's connection to one server; tells when the server ends a logged-in session.
	/// </summary>
	public abstract class AbstractClientToServerConnectionManager<TLoginMessage, TCredentials> : AbstractConnectionManager<TLoginMessage, TCredentials>
		where TLoginMessage : class
		where TCredentials : INotifyPropertyChangingEx
	{
		/// <summary>
		/// Raised when the server rejects the connection after login: the session was ended there.
		/// </summary>
		public event EventHandler<UserKickedEventArgs> CurrentUserKicked;

		protected AbstractClientToServerConnectionManager(IBus bus, TCredentials credentials, string serverChannelName)
			: base(bus, credentials, serverChannelName)
		{
		}

		protected override void OnConnectionReject(ConnectionReject message)
		{
			if (Status == ServerConnectionStatus.LoggedIn)
			{
				CurrentUserKicked?.Invoke(this, new UserKickedEventArgs(message.ConnectionFailure));
			}
			base.OnConnectionReject(message);
		}
	}
}
