namespace Jalvivex.ClientTerminal.Service
{
    /// <summary>
    /// Addresses of the server manager.
    /// </summary>
    public class ServerManagerUrls
    {
        /// <summary>
        /// The web root a new installation starts with.
        /// </summary>
        public const string InitialWebRoot = "web.jalvivex.example";
    }
}
