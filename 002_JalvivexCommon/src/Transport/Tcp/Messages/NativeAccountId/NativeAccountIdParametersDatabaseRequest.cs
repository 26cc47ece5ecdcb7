/*
 * Protobuf request for the native account id parameters of a set of logins, with a flag that
 * forces inactive parameters. The public constructor makes a new request id and copies the logins.
 * The read-only view of the logins is built on first access and is not serialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;
// ReSharper disable UnassignedField.Global

namespace Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.NativeAccountIdParametersDatabaseRequest)]
	public class NativeAccountIdParametersDatabaseRequest: IRequestMessage
	{
		#region public

		[ProtoMember(1)]
		readonly System.Guid _requestId;

		[ProtoMember(2)]
		readonly List<string> _logins;

		[ProtoMember(3)]
		readonly bool _forcedInactiveParameters;
		
		ReadOnlyCollection<string> _readonlyLogins;
		
		/// <summary>
		/// Leaves the request id as Guid.Empty, the logins null and the flag false.
		/// </summary>
		public NativeAccountIdParametersDatabaseRequest()
		{
		}

		public NativeAccountIdParametersDatabaseRequest(IEnumerable<string> logins, bool forcedInactiveParameters)
		{
			_requestId = System.Guid.NewGuid();
			// A null logins sequence stays null instead of becoming an empty list, and Logins then
			// returns null.
			_logins = logins != null ? logins.ToList() : null;
			_forcedInactiveParameters = forcedInactiveParameters;
		}

		public System.Guid RequestId
		{
			get { return _requestId; }
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<string> Logins
		{
			get { return _readonlyLogins ?? (_readonlyLogins = _logins?.AsReadOnly()); }
		}
		
		public bool ForcedInactiveParameters
		{
			get { return _forcedInactiveParameters; }
		}

		public override string ToString()
		{
			string logins = Logins != null ? string.Join(", ", Logins) : null;
			return $"RequestId: {RequestId}, Logins: {logins}, ForcedInactiveParameters: {_forcedInactiveParameters}";
		}
		
		#endregion
	}
}
