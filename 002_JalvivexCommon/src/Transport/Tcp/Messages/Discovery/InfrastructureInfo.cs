/*
 * Protobuf message that describes the infrastructure's servers. It holds arrays of data and
 * execution servers and single filter, messaging and metrics servers. It also holds a
 * string-to-string map from capabilities to recommended data server logins. Tags 4 and 6 are not
 * used by any member. ToString flattens the whole object into one line of text.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils.Extensions;
using ProtoBuf;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Tcp.Messages.Discovery
{
    /// <summary>
    /// Infrastructure information object
    /// </summary>
    [ProtoBufMessage(MessageType.InfrastructureInfo)]
    [ProtoContract]
    public class InfrastructureInfo
    {
        /// <summary>
        /// Data servers
        /// </summary>
        [ProtoMember(1)]
        public ServerInfo[] DataServers { get; set; }

        /// <summary>
        /// Execution servers
        /// </summary>
        [ProtoMember(2)]
        public ServerInfo[] ExecutionServers { get; set; }
        

        /// <summary>
        /// Filter server
        /// </summary>
        [ProtoMember(3)]
        public ServerInfo FilterServer { get; set; }

        /// <summary>
        /// Channel server
        /// </summary>
        [ProtoMember(5)]
        public ServerInfo MessagingServer { get; set; }

        /// <summary>
        /// Capabilities to recommended data server logins
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<string, string> CapabilitiesToRecommendedDataServerLogins { get; set; }
        

        /// <summary>
        /// Metrics server
        /// </summary>
        [ProtoMember(8)]
        public ServerInfo MetricsServer { get; set; }

        public override string ToString()
        {
            // The two arrays go through SafeSurroundAndJoin, which wraps each entry in brackets,
            // and the dictionary goes through SafeJoin. The three single servers use their own
            // ToString, and string.Format prints a null server as empty text.
            return string.Format("DataServers=[{0}], ExecutionServers=[{1}], FilterServer=[{2}]], MessagingServer=[{3}],MetricsServer={4}, CapabilitiesToRecommendedDataServerLogins=[{5}]", DataServers.SafeSurroundAndJoin(", ", "[", "]"), ExecutionServers.SafeSurroundAndJoin(", ", "[", "]"), FilterServer, MessagingServer,MetricsServer, CapabilitiesToRecommendedDataServerLogins.SafeJoin(", "));
        }
    }
}
