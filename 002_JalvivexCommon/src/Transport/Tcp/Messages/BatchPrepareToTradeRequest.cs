/*
 * Protobuf request carrying a list of Level1 symbols. The public constructor chains to the private
 * one, so each request built in code gets a new random RequestId.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;


namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.BatchPrepareToTradeRequest)]
	[ProtoContract]
	public class BatchPrepareToTradeRequest : IRequestMessage
	{
		[ProtoMember(1)]
		public Guid RequestId { get; private set; }

		[ProtoMember(2)]
		public List<string> L1List {get; private set; }

		private BatchPrepareToTradeRequest()
		{
			RequestId = Guid.NewGuid();
		}

		/// <summary>
		/// The caller's list is stored by reference, so later changes to it show up in the request.
		/// </summary>
		public BatchPrepareToTradeRequest(List<string> list) : this()
		{
            L1List = list;
		}
	}
}
