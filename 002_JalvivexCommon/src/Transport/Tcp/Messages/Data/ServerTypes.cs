namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// The kind of a server that logs in.
	/// </summary>
	public enum ServerTypes
	{
	}
}
