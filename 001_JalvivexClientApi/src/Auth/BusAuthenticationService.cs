using System;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Grpc;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Reader;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientApi.Auth
{
	/// <summary>
	/// Signs in at the server manager over the bus; the other servers log in with the token it
	/// gets. The product must be set before the server manager connection is first used.
	/// </summary>
	public class BusAuthenticationService : IAuthenticationService, IDisposable
	{
		private const int LoginTimeoutMs = 30000;

		private readonly TradingModeStorage tradingModeStorage;
		private readonly Credentials credentials;
		private readonly Lazy<ClientToServerManagerConnectionManager> serverManagerConnectionManager;
		private string applicationVersion;

		public BusAuthenticationService(IBus bus, ISsoServiceClientProvider ssoServiceProvider, TradingModeStorage tradingModeStorage)
		{
			this.tradingModeStorage = tradingModeStorage;
			credentials = InpcRollbackProxyCreator.Instance.Create<Credentials>(this);
			serverManagerConnectionManager = new Lazy<ClientToServerManagerConnectionManager>(() =>
			{
				var manager = new ClientToServerManagerConnectionManager(bus, credentials, Product, ssoServiceProvider, ChannelNames.ServerManagerChannelName);
				manager.StatusChanged += OnServerManagerStatusChanged;
				return manager;
			});
		}

		public string ApplicationVersion { set => applicationVersion = value; }

		public Product Product { get; set; }

		public string UncertainLogin { get; private set; }

		public ClientToServerManagerConnectionManager ServerManagerConnectionManager => serverManagerConnectionManager.Value;

		/// <summary>
		/// The credentials the data, execution and other servers log in with: the server manager's token.
		/// </summary>
		public ITokenCredentialsReader CredentialsProxy => credentials;

		public string JwtToken => ServerManagerConnectionManager.JwtToken;

		public event EventHandler ServerManagerLoggedIn;

		/// <summary>
		/// Asks to stop every server but the server manager; the task ends when they are down.
		/// </summary>
		public event Func<Task> StopOtherThanSm;

		/// <summary>
		/// A new attempt closes the session left by the last one; with a code it completes the
		/// second factor asked for by the last attempt.
		/// </summary>
		public AuthenticationResult Authorize(string userName, string password, TradingMode tradingMode, string code = null)
		{
			var serverManager = ServerManagerConnectionManager;
			if (serverManager.Status != ServerConnectionStatus.Disconnected)
			{
				var stopOthers = StopOtherThanSm;
				if (stopOthers != null)
				{
					Task.Run(stopOthers).Wait();
				}
				serverManager.Stop();
				serverManager.EnsureDisconnectedAsync().Wait();
			}

			UncertainLogin = userName;
			credentials.Login = userName;
			credentials.Password = password;
			credentials.Code = code;
			tradingModeStorage.TradingMode = tradingMode;
			serverManager.SetModeAndVersion(tradingMode, applicationVersion);
			serverManager.Start();
			return serverManager.WaitForResult(LoginTimeoutMs);
		}

		private void OnServerManagerStatusChanged(object sender, StatusChangedEventArgs e)
		{
			if (e.NewStatus == ServerConnectionStatus.LoggedIn)
			{
				ServerManagerLoggedIn?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Dispose()
		{
			if (serverManagerConnectionManager.IsValueCreated)
			{
				serverManagerConnectionManager.Value.StatusChanged -= OnServerManagerStatusChanged;
				serverManagerConnectionManager.Value.Dispose();
			}
		}

		/// <summary>
		/// Login, password and second factor of the server manager, and its token for the other
		/// servers. Made through InpcRollbackProxyCreator, so a change is refused while logged in.
		/// </summary>
		public abstract class Credentials : ReaderBase, ITwoStepsAuthCredentialsReader, ITokenCredentialsReader
		{
			private readonly BusAuthenticationService owner;

			protected Credentials(BusAuthenticationService owner)
			{
				this.owner = owner;
			}

			public virtual string Login { get; set; }
			public virtual string Password { get; set; }
			public virtual string Code { get; set; }
			public virtual string SecondFactorId { get; set; }
			public string JwtToken => owner.JwtToken;
		}
	}
}
