// Stand-in for the trading servers, which this repository doesn't hold: the messaging (chat)
// server. It speaks the line protocol of the chat client stand-in (stubs/S22.Xmpp, documented at
// the top of Client/XmppClient.cs) over a plain TcpListener: a login line carrying
// "Bearer <sign-in token>" whose payload names the user and hasn't expired, then messages routed
// by the user part of "to" to every connection of that user, kept for a user who isn't connected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Jalvivex.TradingServers
{
	public class MessagingServer : IDisposable
	{
		private readonly TcpListener listener;
		private readonly Dictionary<string, List<StreamWriter>> online = new Dictionary<string, List<StreamWriter>>();
		private readonly Dictionary<string, List<string>> waiting = new Dictionary<string, List<string>>();

		public MessagingServer(string host, int port)
		{
			listener = new TcpListener(IPAddress.Parse(host), port);
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Accept);
		}

		public void Dispose() => listener.Stop();

		private async Task Accept()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = await listener.AcceptTcpClientAsync();
				}
				catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
				{
					return;
				}
				_ = Task.Run(() => Serve(client));
			}
		}

		private static string Line(object value) => JsonSerializer.Serialize(value);

		private static void Write(StreamWriter writer, string line)
		{
			lock (writer)
			{
				writer.Write(line + "\n");
				writer.Flush();
			}
		}

		private static string LoginOf(string password, string user)
		{
			var token = password != null && password.StartsWith("Bearer ") ? password.Substring(7) : password;
			var login = Token.Login(token);
			return login != null && string.Equals(login, user, StringComparison.OrdinalIgnoreCase) ? login : null;
		}

		private async Task Serve(TcpClient client)
		{
			string login = null;
			var stream = client.GetStream();
			var reader = new StreamReader(stream, new UTF8Encoding(false));
			var writer = new StreamWriter(stream, new UTF8Encoding(false));
			try
			{
				var first = reader.ReadLineAsync();
				if (await Task.WhenAny(first, Task.Delay(TimeSpan.FromSeconds(10))) != first || first.Result == null) return;
				var hello = JsonDocument.Parse(first.Result).RootElement;
				login = hello.GetProperty("type").GetString() == "login" ? LoginOf(hello.GetProperty("password").GetString(), hello.GetProperty("user").GetString()) : null;
				if (login == null)
				{
					Write(writer, Line(new Dictionary<string, string> { ["type"] = "login-failed", ["reason"] = "invalid credentials" }));
					return;
				}
				Write(writer, Line(new Dictionary<string, string> { ["type"] = "login-ok" }));
				List<string> kept;
				lock (online)
				{
					if (!online.TryGetValue(login, out var list)) online[login] = list = new List<StreamWriter>();
					list.Add(writer);
					waiting.Remove(login, out kept);
				}
				foreach (var line in kept ?? new List<string>()) Write(writer, line);
				Log.Info("Chat", $"{login} connected");
				string text;
				while ((text = await reader.ReadLineAsync()) != null)
				{
					if (text.Trim().Length == 0) continue;
					var message = JsonDocument.Parse(text).RootElement;
					if (!message.TryGetProperty("type", out var type) || type.GetString() != "message") continue;
					var to = message.GetProperty("to").GetString() ?? "";
					var at = to.IndexOf('@');
					var host = at >= 0 ? to.Substring(at) : "";
					var recipient = (at >= 0 ? to.Substring(0, at) : to).ToLowerInvariant();
					var outgoing = Line(new Dictionary<string, string>
					{
						["type"] = "message", ["from"] = login + host, ["to"] = to, ["body"] = message.GetProperty("body").GetString(), ["timestamp"] = DateTime.UtcNow.ToString("O")
					});
					List<StreamWriter> targets;
					lock (online)
					{
						targets = online.TryGetValue(recipient, out var list) ? list.ToList() : null;
						if (targets == null)
						{
							if (!waiting.TryGetValue(recipient, out var queue)) waiting[recipient] = queue = new List<string>();
							queue.Add(outgoing);
						}
					}
					foreach (var target in targets ?? new List<StreamWriter>()) Write(target, outgoing);
					Log.Info("Chat", $"{login} -> {recipient}{(targets == null ? " (kept until they connect)" : "")}");
				}
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is ObjectDisposedException)
			{
				try { Write(writer, Line(new Dictionary<string, string> { ["type"] = "error", ["reason"] = e.Message })); } catch (Exception) { }
			}
			finally
			{
				if (login != null)
					lock (online)
						online[login].Remove(writer);
				client.Close();
			}
		}
	}
}
