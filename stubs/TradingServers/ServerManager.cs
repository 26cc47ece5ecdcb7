// Stand-in for the trading servers, which this repository doesn't hold: the server manager (SM).
// It hands out the sign-in service's address, answers a user login (a sign-in token naming a user)
// with the addresses of the other servers in InfrastructureInfo, or with ConnectionReject, then
// pushes the user's info and data, trading and account parameters, and answers the users
// database, user info, parameters database and parameter update requests. Accounts is its users
// database, shared with the execution server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Discovery;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.TradingServers
{
	/// <summary>Users and their parameters. Logins are lower-case; an unknown login becomes a trader when it first signs in.</summary>
	public class Accounts
	{
		public const string DataServerLogin = "DS1", ExecutionServerLogin = "es1";
		private readonly Settings settings;
		private readonly ConcurrentDictionary<string, ImmutableUserInfo> users = new ConcurrentDictionary<string, ImmutableUserInfo>();
		private readonly ConcurrentDictionary<(string, Guid), ImmutableTradingParameters> trading = new ConcurrentDictionary<(string, Guid), ImmutableTradingParameters>();

		public Accounts(Settings settings)
		{
			this.settings = settings;
			foreach (var user in settings.Users)
				User(user.Login, Enum.TryParse<UserRole>(user.Role, true, out var role) ? role : UserRole.Trader);
		}

		public ImmutableUserInfo User(string login, UserRole role = UserRole.Trader)
		{
			login = login.ToLowerInvariant();
			var known = settings.Users.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
			return users.GetOrAdd(login, l => new ImmutableUserInfo(l, l, role, DateTime.UtcNow.AddYears(-1), DateTime.UtcNow.AddYears(1),
				known?.Email, known?.FirstName, known?.LastName, null, known?.City, known?.Country));
		}

		public bool IsManager(string login) => users.TryGetValue(login, out var u) && (u.Role == UserRole.Manager || u.Role == UserRole.SuperManager);

		/// <summary>A manager manages every trader.</summary>
		public List<string> Managed(string manager) =>
			IsManager(manager) ? users.Values.Where(u => !IsManager(u.Login)).Select(u => u.Login).OrderBy(l => l).ToList() : new List<string>();

		public List<ImmutableUserInfo> Users => users.Values.OrderBy(u => u.Login).ToList();

		public static Guid Segment(TradingMode mode) => MajorMarkets.USMARKET.ToTradingMarket(mode).ToGuid();

		public ImmutableTradingParameters Trading(string login, TradingMode mode) =>
			trading.GetOrAdd((login, Segment(mode)), key => new ImmutableTradingParameters(login, login, ExecutionServerLogin, key.Item2, settings.DayBuyingPower,
				settings.NightBuyingPower, settings.OrderShareLimit, settings.PositionShareLimit, settings.StopLoss, settings.MaxOpenPositions, settings.PctAutoFlat,
				RiskManagementStyle.Intraday, 0, false, 0));

		public TradingParametersDatabaseResponse Trading(TradingParametersDatabaseRequest request) =>
			new TradingParametersDatabaseResponse(request.RequestId, (request.Logins ?? (IList<string>)new string[0]).Select(l => Trading(l.ToLowerInvariant(), request.Mode)));

		public void UpdateTrading(ImmutableTradingParameters parameters) => trading[(parameters.Login.ToLowerInvariant(), parameters.SegmentId)] = parameters;

		public ImmutableDataParameters Data(string login, TradingMode mode) =>
			new ImmutableDataParameters(login, DataServerLogin, Segment(mode), settings.Level1Limit, settings.Level2Limit);

		public NativeAccountIdParameters NativeAccount(string login) => new NativeAccountIdParameters("ACC-" + login.ToUpperInvariant(), login, MajorMarkets.USMARKET);

		public double StartingCash => settings.StartingCash;
	}

	public class ServerManager : ProtoServer
	{
		private readonly Settings settings;
		private readonly Accounts accounts;

		public ServerManager(Settings settings, Accounts accounts) : base("SM", settings.Host, settings.Port("ServerManager"))
		{
			this.settings = settings;
			this.accounts = accounts;
			On<AuthServerAddressRequest>((m, ch) =>
				Send(new AuthServerAddressResponse(settings.Host, settings.Port("SignIn"), false, "jalvivex", "jalvivex-terminal", m.RequestId), ch));
			On<UserLoginMessage>(Login);
			On<UsersDatabaseRequest>((m, ch) => IfLoggedIn(ch, s =>
				Send(new UsersDatabaseResponse(m.RequestId, m.Restart ? accounts.Users.Where(u => u.Login != s.Login) : Enumerable.Empty<ImmutableUserInfo>()), ch)));
			On<UserInfoRequest>((m, ch) => IfLoggedIn(ch, s => Send(new UserInfoResponse(m.RequestId, accounts.Users.FirstOrDefault(u => u.Login == m.Login?.ToLowerInvariant())), ch)));
			On<TradingParametersDatabaseRequest>((m, ch) => IfLoggedIn(ch, s => Send(accounts.Trading(m), ch)));
			On<DataParametersDatabaseRequest>((m, ch) => IfLoggedIn(ch, s =>
				Send(new DataParametersDatabaseResponse(m.RequestId, (m.Logins ?? (IList<string>)new string[0]).Select(l => accounts.Data(l.ToLowerInvariant(), m.Mode))), ch)));
			On<NativeAccountIdParametersDatabaseRequest>((m, ch) => IfLoggedIn(ch, s =>
				Send(new NativeAccountIdParametersDatabaseResponse(m.RequestId, (m.Logins ?? (IList<string>)new string[0]).Select(l => accounts.NativeAccount(l.ToLowerInvariant()))), ch)));
			On<UpdateTradingParamsRequest>((m, ch) => IfLoggedIn(ch, s =>
			{
				if (!accounts.IsManager(s.Login))
				{
					Send(UpdateTradingParamsResponse.CreateFailed(m, Strings.T("Only a manager can change trading parameters")), ch);
					return;
				}
				foreach (var p in m.TradingParameters ?? (IList<ImmutableTradingParameters>)new ImmutableTradingParameters[0])
				{
					accounts.UpdateTrading(p);
					foreach (var (channel, session) in Sessions.Where(x => x.Value.Login == p.Login.ToLowerInvariant() || accounts.IsManager(x.Value.Login)))
						Send(p, channel);
				}
				Send(UpdateTradingParamsResponse.CreateSucceded(m), ch);
			}));
		}

		private ServerInfo Server(string name, string login, params string[] capabilities) =>
			new ServerInfo { Address = settings.Host, Port = settings.Port(name), ServerLogin = login, Capabilities = capabilities, UseBigEndian = false };

		private void Login(UserLoginMessage message, string channel)
		{
			var login = Token.Login(message.JwtToken);
			if (login == null)
			{
				Log.Info(Name, $"login refused: the token names no user ({channel})");
				Send(new ConnectionReject(ConnectionFailure.InvalidLogin, Strings.T("Access denied. Invalid credentials")), channel);
				return;
			}
			var session = new Session(login, message.Mode);
			Sessions[channel] = session;
			var user = accounts.User(login);
			Log.Info(Name, $"{login} logged in ({user.Role}, {message.Mode}, {message.Product}, {channel})");
			var capabilities = settings.DataServerCapabilities;
			Send(new InfrastructureInfo
			{
				DataServers = new[] { Server("DataServer", Accounts.DataServerLogin, capabilities) },
				ExecutionServers = new[] { Server("ExecutionServer", Accounts.ExecutionServerLogin, "USMARKET") },
				FilterServer = Server("FilterServer", "FS1"),
				MessagingServer = Server("MessagingServer", "MS1"),
				MetricsServer = Server("MetricsServer", "MT1"),
				CapabilitiesToRecommendedDataServerLogins = capabilities.ToDictionary(c => c, c => Accounts.DataServerLogin)
			}, channel);
			Send(new ServerTimeMessage { ServerDateTime = DateTime.UtcNow }, channel);
			Send(user, channel);
			if (accounts.IsManager(login))
				Send(new ImmutableManagerParameters(accounts.Managed(login), login), channel);
			// The parameters follow the user's own record a moment later: the client decides from the
			// record whether the user is a manager when the parameters arrive.
			Task.Delay(300).ContinueWith(_ =>
			{
				if (SessionOf(channel) != session) return;
				Send(accounts.Data(login, message.Mode), channel);
				Send(accounts.Trading(login, message.Mode), channel);
				Send(accounts.NativeAccount(login), channel);
			});
		}
	}
}
