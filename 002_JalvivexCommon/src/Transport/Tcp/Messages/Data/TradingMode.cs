namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// Every value must map to a trading market in SegmentIdExtensions.ToTradingMarket.
	/// </summary>
	public enum TradingMode
	{
		RealMoney,
		Simulation
	}
}
