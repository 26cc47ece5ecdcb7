namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// Side of a price level (resistance or support).
	/// </summary>
	public enum RS
	{
	}
}
