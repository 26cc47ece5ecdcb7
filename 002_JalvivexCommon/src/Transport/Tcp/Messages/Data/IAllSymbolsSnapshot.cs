namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// Marks a message that brings a market's full symbol list.
	/// </summary>
	public interface IAllSymbolsSnapshot
	{
	}
}
