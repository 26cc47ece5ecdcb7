namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// A change of one level on one side: IsBid picks the side, Index the level.
	/// </summary>
	public interface IL2QuoteUpdateLine
	{
		PriceSizeTime HalfQuote { get; }
		bool IsBid { get; }
		int Index { get; }
	}
}
