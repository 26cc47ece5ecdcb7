/*
 * Protobuf response returning native account id parameters for a request id. Only the request id
 * and the list are serialized. The result type always reads as Succeded and the description as
 * null, and setting either one throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;
// ReSharper disable ExceptionNotDocumented

namespace Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.NativeAccountIdParametersDatabaseResponse)]
	public class NativeAccountIdParametersDatabaseResponse: IResponseMessage
	{
		#region public

		[ProtoMember(1)]
		readonly System.Guid _requestId;

		[ProtoMember(2)]
		readonly List<NativeAccountIdParameters> _nativeAccountIdParameters;
		
		ReadOnlyCollection<NativeAccountIdParameters> _readonlyNativeAccountIdParameters;

		/// <summary>
		/// Leaves the request id as Guid.Empty and the list null.
		/// </summary>
		protected NativeAccountIdParametersDatabaseResponse()
		{
		}

		public NativeAccountIdParametersDatabaseResponse(System.Guid requestId, IEnumerable<NativeAccountIdParameters> nativeAccountIdParameters)
		{
			_requestId = requestId;
			// The input is copied into a new list, so the response keeps its own snapshot; a null
			// input stays null.
			_nativeAccountIdParameters = nativeAccountIdParameters != null ? nativeAccountIdParameters.ToList() : null;
		}

		public System.Guid RequestId
		{
			get { return _requestId; }
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<NativeAccountIdParameters> NativeAccountIdParameters
		{
			// The read-only wrapper is made once and cached; while the list is null, the property
			// returns null on every call.
			get { return _readonlyNativeAccountIdParameters ?? (_readonlyNativeAccountIdParameters = _nativeAccountIdParameters?.AsReadOnly()); }
		}

		#region not supported
		
		public RequestResultType ResultType
		{
			get { return RequestResultType.Succeded; }
			set { throw new InvalidOperationException("class is immutable"); }
		}

		public LocalizedString ResultDescription
		{
			get { return null; }
			set { throw new InvalidOperationException("class is immutable"); }
		}
		
		#endregion

		#endregion
	}
}
