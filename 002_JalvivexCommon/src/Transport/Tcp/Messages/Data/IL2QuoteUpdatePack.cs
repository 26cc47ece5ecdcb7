namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// Marks a message that brings level 2 lines for one symbol.
	/// </summary>
	public interface IL2QuoteUpdatePack
	{
	}
}
