/*
 * Role a user account holds, from Trader through the manager roles to Administrator and
 * Challenger.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public enum UserRole
	{
		Trader,
		StatementsTrader,
		Manager,
		SuperManager,
		Administrator,
		Challenger
	}
}
