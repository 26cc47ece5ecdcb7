/*
 * Protobuf message describing a change to a manager's users. It holds the full managed list plus
 * the users added and removed, set through the constructor and read through getters.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.ManagerParams
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.ManagerParametersUpdate)]
	public class ManagerParametersUpdate
	{
		[ProtoMember(1)]
		readonly string[] managedUsers;

		[ProtoMember(2)]
		readonly string managerLogin;

		[ProtoMember(3)]
		readonly string[] addedUsers;

		[ProtoMember(4)]
		readonly string[] removedUsers;

		protected ManagerParametersUpdate()
		{
		}

		public ManagerParametersUpdate(string[] managedUsers, string managerLogin, string[] addedUsers, string[] removedUsers)
		{
			// The arrays are stored as given, not copied, so the caller and this message share
			// them, and changes to elements are seen by both.
			this.managedUsers = managedUsers;
			this.managerLogin = managerLogin;
			this.addedUsers = addedUsers;
			this.removedUsers = removedUsers;
		}

		public string[] ManagedUsers
		{
			get { return managedUsers; }
		}

		public string ManagerLogin
		{
			get { return managerLogin; }
		}

		public string[] AddedUsers
		{
			get { return addedUsers; }
		}

		public string[] RemovedUsers
		{
			get { return removedUsers; }
		}
	}
}
