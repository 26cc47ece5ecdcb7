/*
 * Protobuf message carrying a manager login and the logins that manager manages, set once in the
 * constructor and exposed only through getters. Only the two ProtoMember fields are serialized.
 * The read-only wrapper over the user list is built lazily on first read and is not sent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.ManagerParams
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.ManagerParametersChange)]
	public class ImmutableManagerParameters
	{
		#region public

		[ProtoMember(1)]
		readonly List<string> _managedUsers;

		[ProtoMember(2)]
		readonly string _managerLogin;
		private ReadOnlyCollection<string> _readonlyManagedUsers;

		protected ImmutableManagerParameters()
		{
		}

		public ImmutableManagerParameters(IEnumerable<string> managedUsers, string managerLogin)
		{
			// ToList copies the input, so later changes to the caller's sequence do not reach this
			// object; a null sequence throws.
			_managedUsers = managedUsers.ToList();
			_managerLogin = managerLogin;
		}

		public ReadOnlyCollection<string> ManagedUsers
		{
			get { return _readonlyManagedUsers ?? (_readonlyManagedUsers = _managedUsers?.AsReadOnly()); }
		}

		public string ManagerLogin
		{
			get { return _managerLogin; }
		}

		public override string ToString()
		{
			return $"ManagedUsers count: {_managedUsers?.Count??0}, ManagerLogin: {ManagerLogin}";
		}

		public bool Equals(ImmutableManagerParameters other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (string.Equals(_managerLogin, other._managerLogin))
			{
				// The logins must match exactly, by ordinal comparison, while the user lists match
				// case-insensitively and in order: ["Ann","bob"] equals ["ann","BOB"] but not
				// ["bob","Ann"]. Two null lists are equal; a single null list is not.
				return _managedUsers != null || other._managedUsers != null ? _managedUsers != null && other._managedUsers != null && _managedUsers.Select(l => l.ToLowerInvariant()).SequenceEqual(other._managedUsers.Select(l => l.ToLowerInvariant())): true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((_managerLogin ?? string.Empty).GetHashCode()*397) ^ (_managedUsers?.GetHashCode()??0);
			}
		}
		#endregion
	}
}
