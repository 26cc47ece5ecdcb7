namespace Jalvivex.Common.Transport.Tcp.Messages.Tracking
{
	/// <summary>
	/// Marks a market data message whose passage through the system can be tracked.
	/// </summary>
	public interface ITrackableMessage
	{
	}
}
