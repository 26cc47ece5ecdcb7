/*
 * Feed address settings: host and port plus a big-endian byte order flag.
 */
namespace Jalvivex.Config.Reader.Properties
{
    public interface IDataFeedAddressProperties : IAddressProperties
    {
        bool UseBigEndian { get; set; }
    }
}
