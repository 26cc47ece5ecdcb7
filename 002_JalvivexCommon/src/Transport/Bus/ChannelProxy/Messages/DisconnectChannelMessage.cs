/*
 * A field-less message, so its type is the whole content.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Messages
{
    public class DisconnectChannelMessage
    {
    }
}
