// Stand-in for the S22.Xmpp library, which no registry serves, written from the calls in this
// repository (001 JabberClient): a chat client for the messaging server stand-in. It does not
// speak real XMPP but the line protocol below, over plain TCP (the tls flag and certificate
// callback are accepted and not used: the stand-in server offers no TLS).
//
// Line protocol: UTF-8, one JSON object per line ending in "\n"; every object has a "type".
//   1. The client connects and sends first
//        {"type":"login","user":"alice","password":"Bearer eyJ..."}
//      "user" is the login (the terminal lower-cases it); "password" is what the terminal was
//      given: "Bearer " + the sign-in token, an unsigned JWT whose payload holds
//      "preferred_username"/"sub" = login and "exp" (see stubs/Com.Bramevio.Luna.Sessionservice.Api.Sso).
//      The server answers with one line, within 10 s:
//        {"type":"login-ok"}                              and keeps the connection, or
//        {"type":"login-failed","reason":"..."}           and closes it.
//      Suggested check: the token names "user" (ignoring case) and has not expired.
//   2. Client to server, any number of times:
//        {"type":"message","to":"bob@host","body":"text"}
//      The server routes on the part before '@' (the part after it is the address the sender used
//      for the server). It sends every connection logged in as that user:
//        {"type":"message","from":"alice@host","to":"bob@host","body":"text","timestamp":"2024-05-01T12:00:00.0000000Z"}
//      "from" is the login of the sending connection; "timestamp" is the server's UTC time, ISO 8601.
//      The sender gets no echo. A message for a user with no connection is kept by the server and
//      sent when that user next logs in (or dropped); it is never an error.
//   3. Server to client, at any time, for a fault that ends the session:
//        {"type":"error","reason":"..."}                  then the server closes the connection.
//   Either side may close the connection at any time; that ends the session. Unknown types are
//   ignored by the client. Empty lines are ignored.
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
