using Com.Bramevio.Luna.Sessionservice.Api.Sso;

namespace Jalvivex.ClientApi.Grpc
{
    /// <summary>
    /// Makes a new sign-on service client for every call.
    /// </summary>
    public class SsoServiceClientProvider : ISsoServiceClientProvider
    {
        public SsoService.SsoServiceClient GetSsoServiceClient(string host, int port, bool useSSL)
        {
            return new SsoService.SsoServiceClient(host, port, useSSL);
        }
    }
}
