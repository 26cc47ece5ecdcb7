/*
 * Channel contract pairing an Ignore call with a ResetIgnore call.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    public interface IIgnorableChannel
    {
        void Ignore();

        void ResetIgnore();
    }
}
