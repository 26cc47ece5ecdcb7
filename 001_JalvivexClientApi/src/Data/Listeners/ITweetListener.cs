/*
 * Callbacks for added and deleted tweets, with one method for each message type.
 */
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Data.Listeners
{
    public interface ITweetListener
    {
        void HandleTweetAdded(TweetAdded data);
        void HandleTweetDeleted(TweetDeleted data);
    }
}
