/*
 * Events a filter reports: a new high or a new low.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Filters
{
	public enum FilterEventType
	{
		NewHigh,
		NewLow
	}
}
