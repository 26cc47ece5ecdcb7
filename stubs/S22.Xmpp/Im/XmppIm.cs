// Stand-in for the S22.Xmpp library, which no registry serves, written from the calls in this
// repository: instant messaging over the connection (Client/XmppClient.cs describes the protocol).
using System;
using System.Globalization;
using System.Text.Json;
using S22.Xmpp.Core;

namespace S22.Xmpp.Im
{
	public class Message
	{
		internal Message(Jid from, Jid to, string body, DateTime timestamp)
		{
			From = from;
			To = to;
			Body = body;
			Timestamp = timestamp;
		}

		public Jid From { get; }
		public Jid To { get; }
		public string Body { get; }
		/// <summary>When the server took the message, in local time.</summary>
		public DateTime Timestamp { get; }
	}

	public class MessageEventArgs : EventArgs
	{
		internal MessageEventArgs(Jid jid, Message message)
		{
			Jid = jid;
			Message = message;
		}

		/// <summary>The sender.</summary>
		public Jid Jid { get; }
		public Message Message { get; }
	}

	public class ErrorEventArgs : EventArgs
	{
		internal ErrorEventArgs(string reason, Exception exception)
		{
			Reason = reason;
			Exception = exception;
		}

		public string Reason { get; }
		public Exception Exception { get; }
	}

	public class XmppIm : XmppCore
	{
		public XmppIm(string hostname, string username, string password, int port) : base(hostname, username, password, port)
		{
		}

		public event EventHandler<MessageEventArgs> Message;
		/// <summary>Raised once when the connection is lost or the server reports an error; the client is then disconnected.</summary>
		public event EventHandler<ErrorEventArgs> Error;

		public void SendMessage(Jid to, string body)
		{
			if (!Connected) throw new InvalidOperationException("Not connected to the messaging server");
			Send(new { type = "message", to = to.ToString(), body });
		}

		protected override void OnLine(JsonElement line)
		{
			if (Text(line, "type") != "message") return; // lines of other types are left for later versions
			var from = Jid.Parse(Text(line, "from"));
			var time = DateTime.TryParse(Text(line, "timestamp"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var t) ? t.ToLocalTime() : DateTime.Now;
			Message?.Invoke(this, new MessageEventArgs(from, new Message(from, Jid.Parse(Text(line, "to")), Text(line, "body"), time)));
		}

		protected override void OnFailed(string reason, Exception exception) => Error?.Invoke(this, new ErrorEventArgs(reason, exception));
	}
}
