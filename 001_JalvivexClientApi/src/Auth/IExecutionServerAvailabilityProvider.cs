/*
 * Answers whether a named execution server is currently available.
 */
namespace Jalvivex.ClientApi.Auth
{
    public interface IExecutionServerAvailabilityProvider
    {
        bool IsAvailable(string serverName);
    }
}
