/*
 * Mutable message holding one ChannelName string, null until set.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Messages
{
    public class DisconnectedMessage
    {
        public string ChannelName { get; set; }
    }
}
