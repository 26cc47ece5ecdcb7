// Stand-in for the S22.Xmpp library, which no registry serves, written from the calls in this
// repository (001 JabberClient): a chat client for the messaging server stand-in. It does not
// speak real XMPP but the line protocol below, over plain TCP (the tls flag and certificate
// callback are accepted and not used: the stand-in server offers no TLS).
//
// Line protocol: UTF-8, one JSON object per line; every object has a "type".
//   1. Client first: {"type":"login","user":"alice","password":"Bearer <sign-in token>"}; the server
//      answers {"type":"login-ok"} or {"type":"login-failed","reason":"..."} (and closes).
//   2. Client: {"type":"message","to":"bob@host","body":"text"}; the server sends every connection
//      of the user before '@' {"type":"message","from":"alice@host","to":..,"body":..,"timestamp":<UTC ISO 8601>}.
//   3. Server, for a fault that ends the session: {"type":"error","reason":"..."}, then it closes.
using System;
using System.Net.Security;
using S22.Xmpp.Im;

namespace S22.Xmpp.Client
{
	public class XmppClient
	{
		public XmppClient(string hostname, string username, string password, int port = 5222, bool tls = true, RemoteCertificateValidationCallback validate = null)
		{
			Im = new XmppIm(hostname, username, password, port);
		}

		public XmppIm Im { get; }
		public string Hostname => Im.Hostname;
		public bool Connected => Im.Connected;

		public event EventHandler<MessageEventArgs> Message
		{
			add => Im.Message += value;
			remove => Im.Message -= value;
		}

		public event EventHandler<ErrorEventArgs> Error
		{
			add => Im.Error += value;
			remove => Im.Error -= value;
		}

		public void Connect() => Im.Connect();
		public void Close() => Im.Close();
		public void SendMessage(Jid to, string body) => Im.SendMessage(to, body);
	}
}
