/*
 * Tries to resolve a native account id from a trader name and segment id.
 */
using System;

namespace Jalvivex.ClientApi.Users
{
    public interface INativeAccountIdProvider
    {
        bool TryGetNativeAccountId(string traderName, Guid segmentId, out string nativeAccountId);
    }
}
