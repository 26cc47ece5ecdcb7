/*
 * Protobuf request naming a user login and a major market, identified by a RequestId. Each
 * constructor assigns a new random id, and ToString lists all three fields for logs.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.BlockIfNoActivityRequest)]
	[ProtoContract]
	public class BlockIfNoActivityRequest : IRequestMessage
	{
		/// <summary>
		/// This form leaves UserLogin null and Market at its default value, because their setters
		/// are private.
		/// </summary>
		public BlockIfNoActivityRequest() { RequestId = Guid.NewGuid(); }

		public BlockIfNoActivityRequest(string userLogin, MajorMarkets market)
		{
			RequestId = Guid.NewGuid();
            UserLogin = userLogin;
			Market = market;
		}

        [ProtoMember(1)]
        public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public string UserLogin { get; private set; }

		[ProtoMember(3)]
		public MajorMarkets Market { get; private set; }

		public override string ToString() { return $"RequestId: {RequestId}, UserLogin: {UserLogin}, Market: {Market}"; }
	}
}
