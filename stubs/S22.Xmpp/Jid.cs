// Stand-in for the S22.Xmpp library, which no registry serves, written from the calls in this
// repository: a chat address, node@domain.
using System;

namespace S22.Xmpp
{
	public class Jid
	{
		public Jid(string domain, string node)
		{
			Domain = domain;
			Node = node;
		}

		public string Domain { get; }
		public string Node { get; }

		internal static Jid Parse(string text)
		{
			var at = text?.IndexOf('@') ?? -1;
			return at < 0 ? new Jid(text, null) : new Jid(text.Substring(at + 1), text.Substring(0, at));
		}

		public override string ToString() => Node == null ? Domain : Node + "@" + Domain;
	}

	/// <summary>The server broke the protocol or reported an error.</summary>
	public class XmppException : Exception
	{
		public XmppException(string message) : base(message)
		{
		}
	}
}
