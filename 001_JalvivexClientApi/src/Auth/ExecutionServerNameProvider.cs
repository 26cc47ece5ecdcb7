/*
 * Adapts the names provider's nullable lookup to the try-pattern used by
 * ExecutionServerMultiplexor: a server login found for the user and segment gives true, and null
 * gives false.
 */
using System;

namespace Jalvivex.ClientApi.Auth
{
    public class ExecutionServerNameProvider : IExecutionServerNameProvider
    {
        public ExecutionServerNameProvider(IExecutionServerNamesProvider executionServerNamesProvider)
        {
            _executionServerNamesProvider = executionServerNamesProvider;
        }

        public bool TryGetServerName(string userName, Guid segmentId, out string serverLogin)
        {
            serverLogin = _executionServerNamesProvider.FindServerName(userName,segmentId);
            return serverLogin != null;
        }

        private readonly IExecutionServerNamesProvider _executionServerNamesProvider;
    }
}
