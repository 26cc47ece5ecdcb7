using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	/// <summary>
	/// A trader's risk and routing settings for one segment.
	/// </summary>
	public interface ITradingParameters
	{
		MajorMarkets Market { get; }
		double DayBP { get; }
		double NightBP { get; }
		long OrderShareLimit { get; }
		long PositionShareLimit { get; }
		double StopLoss { get; }
		int MaxOpenPositions { get; }
		RiskManagementStyle RiskStyle { get; }
		double CommissionRate { get; }
		bool IsBlocked { get; }
	}
}
