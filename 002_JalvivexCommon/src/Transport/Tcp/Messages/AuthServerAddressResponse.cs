/*
 * Immutable protobuf response that carries the auth server host, port, SSL flag, realm, client id
 * and the request id it answers. The values are read only through properties. Its result always
 * reports success.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.AuthServerAddressResponse)]
    public class AuthServerAddressResponse : IResponseMessage
    {
        /// <summary>
        /// Serialized members are the private readonly fields rather than the properties, so the
        /// wire layout follows these tags 1 to 6.
        /// </summary>
        [ProtoMember(1)]
        private readonly Guid requestId;
        [ProtoMember(2)]
        private readonly string clientId;
        [ProtoMember(3)]
        private readonly string realm;
        [ProtoMember(4)]
        private readonly string authServerAddress;
        [ProtoMember(5)]
        private readonly int authServerPort;
        [ProtoMember(6)]
        private readonly bool isSslEnabled;

        /// <summary>
        /// Leaves every field at its default, so an instance built here has a null address, port 0
        /// and an empty Guid until deserialization fills the fields.
        /// </summary>
        public AuthServerAddressResponse()
        {
        }

        public AuthServerAddressResponse(string authServerAddress, int authServerPort, bool isSslEnabled, string realm, string clientId, Guid requestId)
        {
            this.authServerAddress = authServerAddress;
            this.authServerPort = authServerPort;
            this.isSslEnabled = isSslEnabled;
            this.realm = realm;
            this.clientId = clientId;
            this.requestId = requestId;
        }

        public string Address => authServerAddress;

        public int Port => authServerPort;

        public bool IsSslEnabled => isSslEnabled;

        public string ClientId => clientId;

        public string Realm => realm;

        public Guid RequestId => requestId;

        /// <summary>
        /// The result is fixed at Succeded. Any attempt to set it throws, which keeps the object
        /// immutable through the response interface.
        /// </summary>
        public RequestResultType ResultType
        {
            get { return RequestResultType.Succeded; }
            set { throw new InvalidOperationException("class is immutable"); }
        }

        public LocalizedString ResultDescription
        {
            // No description is ever attached, because the result is always success.
            get { return null; }
            set { throw new InvalidOperationException("class is immutable"); }
        }

        public override string ToString()
        {
            // For example, "Address=host:443;IsSslEnabled=True;ClientId=c;Realm=r;RequestId=…",
            // with the address and port joined by a colon.
            return $"Address={authServerAddress}:{authServerPort};IsSslEnabled={isSslEnabled};ClientId={ClientId};Realm={Realm};RequestId={RequestId}";
        }
    }
}
