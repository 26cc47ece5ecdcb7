/*
 * Carries a batch of trading parameter entries to apply, tagged with a Guid that the public
 * constructor creates. protobuf-net serializes both under tags 1 and 2, and TradingParameters
 * wraps the copied list as read-only, building the wrapper only once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.UpdateTradingParamsRequest)]
	public class UpdateTradingParamsRequest : IRequestMessage
	{
		[ProtoMember(1)]
		private readonly Guid _requestId;

		[ProtoMember(2)]
		private readonly List<ImmutableTradingParameters> _tradingParameters;

		private ReadOnlyCollection<ImmutableTradingParameters> _readonlyTradingParameters;

        protected UpdateTradingParamsRequest()
		{
		}

		public UpdateTradingParamsRequest(IEnumerable<ImmutableTradingParameters> tradingParameters)
		{
			_requestId = Guid.NewGuid();
			// ToList copies the input, so later changes to the caller's sequence are not seen; a
			// null input leaves both the list and the property null.
			_tradingParameters = tradingParameters?.ToList();
		}

		/// <summary>
		/// Идентификатор запроса
		/// </summary>
		public Guid RequestId { get { return _requestId; } }

		/// <summary>
		/// Торговые параметры
		/// </summary>
		public ReadOnlyCollection<ImmutableTradingParameters> TradingParameters { get { return _readonlyTradingParameters ?? (_readonlyTradingParameters = _tradingParameters?.AsReadOnly()); } }
	}
}
