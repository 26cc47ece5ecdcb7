// Stand-in for the trading servers, which this repository doesn't hold: the part the protobuf
// servers share. Each listens through the project's own server-side transport (005's
// NamedServerSocketWrapper, 002's ProtobufConnectionAcceptorProxy / ProtobufMultiProxyHandler over a
// SimpleBus) with the client's serializers and MessageType, answers heartbeats and token logins.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Modern2;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.TradingServers
{
	/// <summary>A logged-in connection: the login named by its token and the trading mode it asked for.</summary>
	public class Session
	{
		public Session(string login, TradingMode mode)
		{
			Login = login;
			Mode = mode;
		}

		public string Login { get; }
		public TradingMode Mode { get; }
		public Guid Segment => MajorMarkets.USMARKET.ToTradingMarket(Mode).ToGuid();
	}

	/// <summary>The token rule: the sign-in stand-in's token is "header.payload." with a base64url JSON payload; no signature is checked.</summary>
	public static class Token
	{
		/// <summary>The lower-cased login an access token names (sub), or null when there is none, it is not an access token (typ) or has expired (exp).</summary>
		public static string Login(string jwt)
		{
			var payload = Payload(jwt);
			var valid = payload != null && payload.Value.TryGetProperty("typ", out var type) && type.ValueKind == JsonValueKind.String && type.GetString() == "Bearer"
			            && payload.Value.TryGetProperty("exp", out var exp) && exp.TryGetInt64(out var seconds) && seconds >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return valid && payload.Value.TryGetProperty("sub", out var value) && value.ValueKind == JsonValueKind.String && value.GetString().Trim().Length > 0
				? value.GetString().Trim().ToLowerInvariant() : null;
		}

		public static JsonElement? Payload(string jwt)
		{
			try
			{
				var parts = jwt?.Split('.');
				if (parts == null || parts.Length < 2) return null;
				var s = parts[1].Replace('-', '+').Replace('_', '/');
				var payload = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4)))).RootElement;
				return payload.ValueKind == JsonValueKind.Object ? payload : (JsonElement?)null;
			}
			catch (Exception e) when (e is FormatException || e is JsonException || e is ArgumentException)
			{
				return null;
			}
		}
	}

	public abstract class ProtoServer : IDisposable
	{
		private static readonly Lazy<(IProtoBufLittleEndianSerializer Little, IProtoBufBigEndianSerializer Big)> serializers =
			new Lazy<(IProtoBufLittleEndianSerializer, IProtoBufBigEndianSerializer)>(() =>
				(new ProtoBufLittleEndianSerializer<MessageType>(new DefaultConvertor()), new ProtoBufBigEndianSerializer<MessageType>(new DefaultConvertor())));

		private readonly NamedServerSocketWrapper listener;
		private readonly ProtobufConnectionAcceptorProxy proxy;
		private readonly HashSet<Type> registered = new HashSet<Type>();

		protected readonly IBus Bus = new SimpleBus();
		protected readonly ConcurrentDictionary<string, Session> Sessions = new ConcurrentDictionary<string, Session>();

		protected ProtoServer(string name, string host, int port)
		{
			Name = name;
			listener = new NamedServerSocketWrapper(name + "#") { ListenIp = host, ListenPort = port };
			proxy = new ProtobufConnectionAcceptorProxy(listener, Bus, serializers.Value.Little, serializers.Value.Big);
			On<HeartBeatMessage>((m, ch) => Send(new HeartBeatMessage { ClientDateTime = m.ClientDateTime, ServerDateTime = DateTime.UtcNow }, ch));
			On<DisconnectedMessage>((m, ch) =>
			{
				if (Sessions.TryRemove(ch, out var session))
				{
					Log.Info(Name, $"{session.Login} disconnected ({ch})");
					OnLoggedOut(ch, session);
				}
			});
		}

		public string Name { get; }

		public void Start()
		{
			proxy.FinishedInitialMessageRegistration();
			listener.StartListening();
		}

		public virtual void Dispose()
		{
			listener.CloseAllConnections();
			listener.StopListening();
		}

		/// <summary>Handles a message type coming from any client channel (not the server's own sends); the handler gets the channel name.</summary>
		protected void On<T>(Action<T, string> handler) where T : class
		{
			Bus.Subscribe<T>((message, headers) =>
			{
				try
				{
					handler(message, headers.From());
				}
				catch (Exception e)
				{
					Log.Info(Name, $"failed handling {typeof(T).Name}: {e}");
				}
			}, headers => headers.From() != null);
		}

		/// <summary>Sends to one client channel; each message type is registered with the acceptor proxy on first use.</summary>
		protected void Send<T>(T message, string channel) where T : class
		{
			lock (registered)
			{
				if (registered.Add(typeof(T)))
					proxy.Register<T>();
			}
			Bus.SendTo(message, channel);
		}

		/// <summary>Token login (DS, ES, filter, metrics): an unexpired access token naming a user is permitted, anything else refused.</summary>
		protected void AcceptTokenLogins()
		{
			On<TokenLoginMessage>((m, ch) =>
			{
				var login = Token.Login(m.JwtToken);
				if (login == null)
				{
					Log.Info(Name, $"token login refused ({ch})");
					Send(new ConnectionReject(ConnectionFailure.InvalidLogin, Strings.T("Access denied. Invalid token")), ch);
					return;
				}
				var session = new Session(login, m.Mode);
				Sessions[ch] = session;
				Log.Info(Name, $"{login} logged in ({m.Mode}, {ch})");
				Send(new ConnectionPermit(), ch);
				OnLoggedIn(ch, session);
			});
		}

		protected virtual void OnLoggedIn(string channel, Session session)
		{
		}

		protected virtual void OnLoggedOut(string channel, Session session)
		{
		}

		/// <summary>The session of a logged-in channel, or null: requests from channels that didn't log in are ignored.</summary>
		protected Session SessionOf(string channel) => channel != null && Sessions.TryGetValue(channel, out var s) ? s : null;

		protected void IfLoggedIn(string channel, Action<Session> handle)
		{
			var session = SessionOf(channel);
			if (session != null) handle(session);
		}
	}
}
