/*
 * Maps a channel value taken from message headers to an execution server name.
 */
namespace Jalvivex.ClientApi.Auth
{
	public interface IChannelToExecutionServerNameConverter
	{
		string Convert(string headersFrom);
	}
}
