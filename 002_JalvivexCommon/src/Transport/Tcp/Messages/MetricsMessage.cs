/*
 * Protobuf message reporting one named numeric metric together with the user login and computer
 * name it belongs to. ToString lists all four fields for logs.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.MetricsMessage)]
	[ProtoContract]
	public class MetricsMessage
	{
        [ProtoMember(1)]
        public string UserLogin { get; set; }

        [ProtoMember(2)]
        public string ComputerName { get; set; }

        [ProtoMember(3)]
        public string MetricName { get; set; }

        /// <summary>
        /// Stored as a double, so the metric can carry fractional values.
        /// </summary>
        [ProtoMember(4)]
        public double MetricValue { get; set; }
		
        public override string ToString()
		{
			return $"UserLogin: {UserLogin}, ComputerName: {ComputerName}, MetricName: {MetricName}, MetricValue: {MetricValue}";
		}
    }
}
