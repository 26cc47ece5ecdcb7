/*
 * Extends the connection manager for the "ServerManager" channel with the infrastructure step.
 * When an InfrastructureInfo arrives from that channel, Handle turns it into read-only
 * descriptions of the data, execution, filter, messaging and metrics servers, then calls
 * OnConnectionPermit. WaitForResult blocks on the base class's LoginWaitTask. It then turns the
 * last reject and the current status into an AuthenticationResult, or stops the manager in the
 * background if the wait times out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Grpc;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Discovery;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Config.Reader;
using NLog;

namespace Jalvivex.ClientApi.Auth
{
	public class ClientToServerManagerConnectionManager : ClientToServerConnectionManager, IMessageHandler<InfrastructureInfo>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		public ClientToServerManagerConnectionManager(
			IBus bus, 
			ITwoStepsAuthCredentialsReader credentials,
		    Product product,	
			ISsoServiceClientProvider ssoServiceProvider,
			string serverChannelName = "ServerManager") : base(bus, credentials, product, serverChannelName, ssoServiceProvider)
		{
			Bus.Subscribe<InfrastructureInfo>(this, IsFromServerChannel);
		}

		/// <summary>
		/// The base class is disposed first, which drops the address-reply subscription and the
		/// timer; then the infrastructure subscription is removed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			Bus.Unsubscribe<InfrastructureInfo>(this, IsFromServerChannel);
		}

		/// <summary>
		/// All six server properties stay null until the first InfrastructureInfo is handled, and
		/// each later one replaces them.
		/// </summary>
		public IEnumerable<ReadOnlyServerInfo> RecommendedDataServerInfos { get; private set; }
		public IEnumerable<ReadOnlyServerInfo> AllDataServerInfos { get; private set; }
		public IReadOnlyList<ReadOnlyServerInfo> ExecutionServerInfos { get; private set; }
		public ReadOnlyServerInfo FilterServerInfo { get; private set; }
		public ReadOnlyServerInfo MessagingServerInfo { get; private set; }
		public ReadOnlyServerInfo MetricsServer { get; private set; }

		public void Handle(InfrastructureInfo message, IDictionary<string, string[]> headers)
		{
			logger.Info("{0} is permitted connection to {1} (InfrastructureInfo {2})", Credentials.Login, ServerChannelName, message);
			
			RecommendedDataServerInfos = GetDataServerInfos(message.DataServers, message.CapabilitiesToRecommendedDataServerLogins);
			AllDataServerInfos = GetAllDataServers(message.DataServers);
			ExecutionServerInfos = GetServerInfos(message.ExecutionServers);
			FilterServerInfo = message.FilterServer.ToDomain();
			MessagingServerInfo = message.MessagingServer.ToDomain();
			MetricsServer = message.MetricsServer.ToDomain();
			logger.Debug("Done with InfrastructureInfo");
			// The permit is raised only after all six properties are set, so whatever reacts to it
			// can read them.
			OnConnectionPermit();
		}

		/// <summary>
		/// A null list gives an empty list, and null entries are dropped.
		/// </summary>
		private IReadOnlyList<ReadOnlyServerInfo> GetServerInfos(IEnumerable<ServerInfo> serverInfos)
		{
			if (serverInfos == null)
				return new List<ReadOnlyServerInfo>();
			return serverInfos
				.Where(serverInfo => serverInfo != null)
				.Select(serverInfo => serverInfo.ToDomain()).ToList();
		}

		private static IEnumerable<ReadOnlyServerInfo> GetAllDataServers(IEnumerable<ServerInfo> serverInfos)
		{
			return serverInfos == null ? Enumerable.Empty<ReadOnlyServerInfo>() : serverInfos.Select(info => info.ToDomain());
		}

		/// <summary>
		/// Builds one entry per distinct recommended login, with the capabilities that point to it.
		/// Example: map {Quotes:ds1, History:ds1, Depth:ds2} gives ds1 with [Quotes, History] and
		/// ds2 with [Depth]. If ds2 is not among serverInfos, it is logged and skipped. If a login
		/// appears twice, LastOrDefault takes the last one. Capabilities is written onto the
		/// incoming ServerInfo objects.
		/// </summary>
		private static IEnumerable<ReadOnlyServerInfo> GetDataServerInfos(IReadOnlyList<ServerInfo> serverInfos, Dictionary<string, string> capabilitiesToDataServerLogins)
		{
			if (serverInfos == null)
			{
				logger.Warn("No DataServers found in infrastructure info!");
				return Enumerable.Empty<ReadOnlyServerInfo>();
			}
			if (capabilitiesToDataServerLogins == null)
			{
				logger.Warn("No recommended data servers received in infrastructure info!");
				return Enumerable.Empty<ReadOnlyServerInfo>();
			}
			var result = new List<ReadOnlyServerInfo>();
			foreach (var dataServerLogin in capabilitiesToDataServerLogins.Values.Distinct())
			{
				var serverInfo = serverInfos.LastOrDefault(info => info.ServerLogin == dataServerLogin);
				if (serverInfo == null)
				{
					logger.Error("No ServerInfo {0} about recommended DataServer {1}",
						serverInfos.SafeSurroundAndJoin(", ", "[", "]"), dataServerLogin);
					continue;
				}
				serverInfo.Capabilities = capabilitiesToDataServerLogins.Where(pair => pair.Value == dataServerLogin).Select(pair => pair.Key).ToArray();
				result.Add(serverInfo.ToDomain());
			}
			return result;
		}

		protected override LocalizedString FindFailDescription(ConnectionReject reject)
		{
			return reject?.Message;
		}

		/// <summary>
		/// Wait returns false on timeout, and the loop body always returns on its first pass. Stop
		/// runs on a pool task, so the caller gets NoAuthResponseReceived without waiting for the
		/// stop to finish.
		/// </summary>
		public AuthenticationResult WaitForResult(int loginTimeout)
		{
			while (!LoginWaitTask.Wait(loginTimeout))
			{
				logger.Info("Timeout while waiting message from server manager");
				Task.Run(new Action(Stop));
				return AuthenticationResult.NoAuthResponseReceived;
			}

			return GetAuthenticationResult(LastReject);
		}

		private AuthenticationResult GetAuthenticationResult(ConnectionReject reject)
		{
			// A run with no reject that stopped at WaitingVerificationCode means a one-time code is
			// needed before access is granted.
			if (reject == null) // Login procedure is finished without hitching
				return Status == ServerConnectionStatus.WaitingVerificationCode ? AuthenticationResult.TwoStepsAuth : AuthenticationResult.Success;
			// InvalidLogin and ClientBlocked both map to AccessDenied; any other failure value
			// throws NotImplementedException.
			switch (reject.ConnectionFailure)
			{
				case ConnectionFailure.InvalidLogin:
					return AuthenticationResult.AccessDenied;
				case ConnectionFailure.ClientBlocked:
					return AuthenticationResult.AccessDenied;
				case ConnectionFailure.InvalidVersion:
					return AuthenticationResult.InvalidVersion;
				default:
					throw new NotImplementedException(string.Format("Unknown {0} value {1}", typeof(ConnectionFailure).Name, reject.ConnectionFailure));
			}
		}
	}
}
