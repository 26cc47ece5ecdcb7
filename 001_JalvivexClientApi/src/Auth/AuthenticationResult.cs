/*
 * Outcomes of an authorization attempt, covering connection, access, no-response, version and
 * two-step cases.
 */
namespace Jalvivex.ClientApi.Auth
{
    public enum AuthenticationResult
    {
        Undefined,
        Success,
        CannotConnectAuthServer,
        AccessDenied,
        NoAuthResponseReceived,
        InvalidVersion,
        TwoStepsAuth
    }
}
