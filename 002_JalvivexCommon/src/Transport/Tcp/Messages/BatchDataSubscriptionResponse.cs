/*
 * Builds the protobuf reply to a batch data subscription request by folding per-symbol Level1 and
 * Level2 results into one overall outcome. The main constructor copies the request id and starts
 * as Succeded. It then scans the Level1 results, then the Level2 results, and stops at the first
 * failure, taking that failure's description. The second constructor builds a failed reply
 * directly from one error description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;


namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.BatchDataSubscriptionResponse)]
	[ProtoContract]
	public class BatchDataSubscriptionResponse : IResponseMessage
	{
		protected BatchDataSubscriptionResponse(){}

		public BatchDataSubscriptionResponse(BatchDataSubscriptionRequest request, Dictionary<string,DataSubscriptionResponse> l1SymbolSubscriptionStatus, Dictionary<string,DataSubscriptionResponse> l2SymbolSubscriptionStatus = null)
		{
			RequestId = request.RequestId;
			ResultType = RequestResultType.Succeded;
			ResultDescription = null;
			// Level1 results are checked first, so a Level1 failure wins over any Level2 failure.
			// When several results fail, dictionary enumeration order decides which one is
			// reported. A null Level1 dictionary throws here.
			foreach (var response in l1SymbolSubscriptionStatus.Values)
			{
				if(response.ResultType == RequestResultType.Failed)
				{
					ResultType = RequestResultType.Failed;
					ResultDescription = response.ResultDescription;
					return;
				}
			}

			if (l2SymbolSubscriptionStatus == null)
			{
                // Missing Level2 results count as a failure only when the request asked for Level2
                // symbols. A null or empty L2List leaves the reply successful.
                if ((request.L2List?.Any()).GetValueOrDefault())
                {
                    ResultType = RequestResultType.Failed;
                    ResultDescription = Strings.T("No results received for Level2 subscription");
                }
                return;
			}

			foreach (var response in l2SymbolSubscriptionStatus.Values)
			{
				if(response.ResultType == RequestResultType.Failed)
				{
					ResultType = RequestResultType.Failed;
					ResultDescription = response.ResultDescription;
					return;
				}
			}
		}

        public BatchDataSubscriptionResponse(BatchDataSubscriptionRequest request, LocalizedString errorDescription)
		{
			RequestId = request.RequestId;
			ResultType = RequestResultType.Failed;
			ResultDescription = errorDescription;
		}


		[ProtoMember(1)]
		public Guid RequestId { get; protected set; }

		[ProtoMember(2)]
		public Dictionary<string, DataSubscriptionResponse> L1SymbolSubscriptionStatus {  get; protected set; }

		[ProtoMember(3)]
        public Dictionary<string, DataSubscriptionResponse> L2SymbolSubscriptionStatus {  get; protected set; }

		[ProtoMember(4)]
		public RequestResultType ResultType { get; protected set; }

		[ProtoMember(5)]
		public LocalizedString ResultDescription { get; protected set; }
	}
}
