namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// Last only closes the list and is never offered as a choice.
	/// </summary>
	public enum OrderType
	{
		Unknown,
		Market,
		Limit,
		Stop,
		StopLimit,
		MarketOnOpen,
		MarketOnClose,
		LimitOnOpen,
		LimitOnClose,
		Pegged,
		PegMidPoint,
		MidPrime,
		PegToMax,
		MarketOrLimit,
		MarketAndLimitSession,
		PrimaryOrStop,
		A_Open,
		A_Open_Stop,
		CloseAtPrevClose,
		Iceberg,
		TPSL,
		SingleTargetHitAndRun,
		StopLoss,
		TakeProfit,
		TrailingStop,
		Unknown100 = 100,
		Unknown101 = 101,
		Last
	}
}
