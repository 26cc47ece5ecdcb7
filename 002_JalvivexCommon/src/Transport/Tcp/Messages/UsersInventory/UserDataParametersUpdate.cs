/*
 * Protobuf message pushing a changed set of user data parameters, set once in the constructor. The
 * parameters are serialized under field number 3 and print inside brackets, which are empty when
 * the parameters are null.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.UserDataParametersUpdate)]
	public class UserDataParametersUpdate
	{
		[ProtoMember(3)]
		readonly ImmutableDataParameters dataParameters;

		protected UserDataParametersUpdate()
		{
		}

		public UserDataParametersUpdate(ImmutableDataParameters dataParameters)
		{
			this.dataParameters = dataParameters;
		}

		public ImmutableDataParameters DataParameters
		{
			get { return dataParameters; }
		}
		
		public override string ToString()
		{
			return $"DataParameters: [{dataParameters}]";
		}
	}
}
