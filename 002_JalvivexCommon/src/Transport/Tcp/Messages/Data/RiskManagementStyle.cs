/*
 * Risk style of a trader's settings (ITradingParameters.RiskStyle): Intraday or Gross.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public enum RiskManagementStyle
	{
		Intraday,
		Gross
	}
}
