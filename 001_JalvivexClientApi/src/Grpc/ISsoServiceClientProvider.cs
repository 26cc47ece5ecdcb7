/*
 * Returns a gRPC SSO service client for a host and port, with or without SSL.
 */
namespace Jalvivex.ClientApi.Grpc
{
    public interface ISsoServiceClientProvider
    {
        Com.Bramevio.Luna.Sessionservice.Api.Sso.SsoService.SsoServiceClient GetSsoServiceClient(string host, int port, bool useSSL);
    }
}
