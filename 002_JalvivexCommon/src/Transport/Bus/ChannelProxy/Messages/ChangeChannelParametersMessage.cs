/*
 * Immutable message carrying a server address, port and byte-order flag. The constructor stores
 * the values as given, without checks.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Messages
{
    public class ChangeChannelParametersMessage
    {
        public ChangeChannelParametersMessage(string serverAddress, int serverPort, bool useBigEndian)
        {
            this.ServerPort = serverPort;
            this.ServerAddress = serverAddress;
            this.UseBigEndian = useBigEndian;
        }

        public string ServerAddress { get; }

        public int ServerPort { get; }

        public bool UseBigEndian { get; }
    }
}
