/*
 * Callback that receives a Position message.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data.Listeners
{
    public interface IPositionListener
    {
        void HandlePosition(Position message);
    }
}
