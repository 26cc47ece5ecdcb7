/*
 * Mutable message carrying one name string, null until assigned.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Messages
{
    public class ConnectingMessage
    {
        public string Name { get; set; }
    }
}
