/*
 * Protobuf reply to a batch prepare-to-trade request that reduces the per-symbol results to one
 * outcome. The main constructor copies the request id, starts as Succeded, and adopts the first
 * failed symbol result together with its description. The other constructor reports one given
 * error as a failure.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;


namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.BatchPrepareToTradeResponse)]
	[ProtoContract]
	public class BatchPrepareToTradeResponse : IResponseMessage
	{
		protected BatchPrepareToTradeResponse(){}

		public BatchPrepareToTradeResponse(BatchPrepareToTradeRequest request, Dictionary<string, PrepareToTradeResponse> l1SymbolSubscriptionStatus)
		{
			RequestId = request.RequestId;
			ResultType = RequestResultType.Succeded;
			ResultDescription = null;
			// Only the first failure found is reported, and the per-symbol dictionary is not kept
			// in the reply. A null dictionary throws here.
			foreach (var response in l1SymbolSubscriptionStatus.Values)
			{
				if(response.ResultType == RequestResultType.Failed)
				{
					ResultType = RequestResultType.Failed;
					ResultDescription = response.ResultDescription;
					return;
				}
			}
		}

        public BatchPrepareToTradeResponse(BatchPrepareToTradeRequest request, LocalizedString errorDescription)
		{
			RequestId = request.RequestId;
			ResultType = RequestResultType.Failed;
			ResultDescription = errorDescription;
		}


		[ProtoMember(1)]
		public Guid RequestId { get; protected set; }

		[ProtoMember(2)]
		public RequestResultType ResultType { get; protected set; }

		[ProtoMember(3)]
		public LocalizedString ResultDescription { get; protected set; }
	}
}
