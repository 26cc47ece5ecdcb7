/*
 * Storage that keeps nothing: loading always yields an empty sequence, and saving discards the
 * records it is given.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class DummyJabberStorage : IJabberStorage
    {
        public IEnumerable<MessageRecord> LoadCache()
        {
            return Enumerable.Empty<MessageRecord>();
        }

        public void SaveCache(IEnumerable<MessageRecord> recordsCache)
        {
        }
    }
}
