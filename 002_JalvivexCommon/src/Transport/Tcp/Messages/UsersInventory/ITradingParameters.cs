using System;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	/// <summary>
	/// A trader's risk and routing settings for one segment.
	/// </summary>
	public interface ITradingParameters
	{
		string Login { get; }
		string UserId { get; }
		string ExecutionServer { get; }
		Guid SegmentId { get; }
		MajorMarkets Market { get; }
		double DayBP { get; }
		double NightBP { get; }
		long OrderShareLimit { get; }
		long PositionShareLimit { get; }
		double StopLoss { get; }
		int MaxOpenPositions { get; }
		double PctAutoFlat { get; }
		RiskManagementStyle RiskStyle { get; }
		double CommissionRate { get; }
		bool IsBlocked { get; }
		double MinBalanceThreshold { get; }
	}
}
