/*
 * Loads and saves the cache of chat message records as a whole collection.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public interface IJabberStorage
    {
        IEnumerable<MessageRecord> LoadCache();
        void SaveCache(IEnumerable<MessageRecord> recordsCache);
    }
}
