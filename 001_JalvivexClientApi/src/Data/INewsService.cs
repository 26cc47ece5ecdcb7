/*
 * Adds and removes tweet listeners per ticker through matching subscribe and unsubscribe calls.
 */
using Jalvivex.ClientApi.Data.Listeners;

namespace Jalvivex.ClientApi.Data
{
    public interface INewsService
    {
        void SubscribeToTwitter(string ticker, ITweetListener listener);
        void UnsubscribeFromTwitter(string ticker, ITweetListener listener);
    }
}
