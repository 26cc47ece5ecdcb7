// Stand-in for the S22.Xmpp library, which no registry serves, written from the calls in this
// repository: the connection under the chat client. It speaks the line protocol described in
// Client/XmppClient.cs over one TCP connection.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace S22.Xmpp.Core
{
	public abstract class XmppCore
	{
		private const int LoginTimeoutMs = 10000;
		private readonly string username;
		private readonly string password;
		private readonly int port;
		private TcpClient tcp;
		private StreamWriter writer;
		private volatile bool closed;

		protected XmppCore(string hostname, string username, string password, int port)
		{
			Hostname = hostname;
			this.username = username;
			this.password = password;
			this.port = port;
		}

		public string Hostname { get; }
		public bool Connected { get; private set; }

		/// <summary>Connects and logs in; a refused login throws AuthenticationException, a lost or unreachable server IOException.</summary>
		public void Connect()
		{
			tcp = new TcpClient { ReceiveTimeout = LoginTimeoutMs };
			try
			{
				tcp.Connect(Hostname, port);
			}
			catch (SocketException e)
			{
				tcp.Dispose();
				throw new IOException(e.Message, e);
			}
			var reader = new StreamReader(tcp.GetStream(), new UTF8Encoding(false));
			writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
			try
			{
				Send(new { type = "login", user = username, password });
				var reply = Parse(reader.ReadLine() ?? throw new IOException("The server closed the connection during login"));
				var type = Text(reply, "type");
				if (type == "login-failed")
					throw new AuthenticationException(Text(reply, "reason") ?? "Login refused");
				if (type != "login-ok")
					throw new XmppException("Unexpected answer to login: " + type);
			}
			catch
			{
				tcp.Dispose();
				throw;
			}
			tcp.ReceiveTimeout = 0;
			Connected = true;
			new Thread(() => ReadLoop(reader)) { IsBackground = true, Name = "XMPP reader " + username }.Start();
		}

		public void Close()
		{
			closed = true;
			Connected = false;
			tcp?.Dispose();
		}

		protected void Send(object line)
		{
			var json = JsonSerializer.Serialize(line);
			lock (writer)
				writer.WriteLine(json);
		}

		protected static string Text(JsonElement line, string name) =>
			line.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

		/// <summary>A line from the server after login, other than an error.</summary>
		protected abstract void OnLine(JsonElement line);

		/// <summary>The connection broke or the server reported an error (not after Close).</summary>
		protected abstract void OnFailed(string reason, Exception exception);

		private static JsonElement Parse(string line)
		{
			try
			{
				return JsonDocument.Parse(line).RootElement;
			}
			catch (JsonException e)
			{
				throw new XmppException("Malformed line from the server: " + e.Message);
			}
		}

		private void ReadLoop(StreamReader reader)
		{
			Exception error = null;
			try
			{
				string line;
				while (error == null && (line = reader.ReadLine()) != null)
				{
					if (line.Length == 0) continue;
					var parsed = Parse(line);
					if (Text(parsed, "type") == "error")
						error = new XmppException(Text(parsed, "reason") ?? "Error from the server");
					else
						OnLine(parsed);
				}
				error ??= new IOException("The server closed the connection");
			}
			catch (Exception e)
			{
				error = e;
			}
			if (closed) return;
			Connected = false;
			tcp.Dispose();
			OnFailed(error.Message, error);
		}
	}
}
