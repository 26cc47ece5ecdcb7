using Jalvivex.ClientApi.Auth;

namespace Jalvivex.ClientTerminal.Service
{
    /// <summary>
    /// Addresses of the server manager.
    /// </summary>
    public class ServerManagerUrls
    {
        /// <summary>
        /// The web root a new installation starts with (the default host of the login settings): this machine,
        /// where the stand-in servers listen.
        /// </summary>
        public const string InitialWebRoot = "127.0.0.1";

        /// <summary>
        /// The update feed a new installation checks, under the web root.
        /// </summary>
        public const string InitialUpdateSite = "http://" + InitialWebRoot + "/updates/appcast.xml";

        private readonly IServersMultiplexor serversMultiplexor;

        public ServerManagerUrls(IServersMultiplexor serversMultiplexor)
        {
            this.serversMultiplexor = serversMultiplexor;
        }

        /// <summary>
        /// Where diagnostic reports are uploaded: the web root of the server manager the terminal signed in to.
        /// </summary>
        public string ShtirlitzUploadSite => "http://" + serversMultiplexor.ServerManagerInfo.Address + "/shtirlitz";
    }
}
