/*
 * Mutable message with a settable name and remote IP string.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Messages
{
    public class ConnectedMessage
    {
        public string Name { get; set; }

        public string RemoteIp { get; set; }
    }
}
