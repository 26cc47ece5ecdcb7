/*
 * Try-pattern lookup of the server login for a user and segment.
 */
using System;

namespace Jalvivex.ClientApi.Auth
{
    public interface IExecutionServerNameProvider
    {
        bool TryGetServerName(string userName, Guid segmentId, out string serverLogin);
    }
}
