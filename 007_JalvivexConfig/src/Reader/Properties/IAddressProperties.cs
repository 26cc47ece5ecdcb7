/*
 * A writable host and port pair, inherited by IDataFeedAddressProperties.
 */
namespace Jalvivex.Config.Reader.Properties
{
    public interface IAddressProperties
    {
		string Host { get; set; }
		int Port { get; set; }  
    }
}
