/*
 * Carries a batch of data parameter entries to update, with a request id that the public
 * constructor generates. protobuf-net serializes the id and the list under tags 1 and 2, and the
 * list is read through a read-only wrapper that is cached on first use.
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
	[ProtoBufMessage(MessageType.UpdateDataParamsRequest)]
	public class UpdateDataParamsRequest : IRequestMessage
	{
		[ProtoMember(1)]
		private readonly Guid _requestId;

		[ProtoMember(2)]
		private readonly List<ImmutableDataParameters> _dataParameters;

		private ReadOnlyCollection<ImmutableDataParameters> _readonlyDataParameters;

		protected UpdateDataParamsRequest()
		{
		}

		public UpdateDataParamsRequest(IEnumerable<ImmutableDataParameters> dataParameters)
		{
			_requestId = Guid.NewGuid();
			// Copies the sequence; a null input stays null, and DataParameters then returns null.
			_dataParameters = dataParameters?.ToList();
		}

		/// <summary>
		/// Идентификатор запроса
		/// </summary>
		public Guid RequestId { get { return _requestId; } }

		/// <summary>
		/// Параметры данных
		/// </summary>
		public ReadOnlyCollection<ImmutableDataParameters> DataParameters { get { return _readonlyDataParameters ?? (_readonlyDataParameters = _dataParameters?.AsReadOnly()); } }
	}
}
