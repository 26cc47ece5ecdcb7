/*
 * Role groupings: Trader and StatementsTrader are manageable, Manager and SuperManager are
 * managers, and IsManagerOrAdmin also accepts Administrator.
 */
using System.Linq;
using Jalvivex.Common.Domain;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public static class UserRoleExtensions
	{
		public static UserRole[] ManageableRoles { get; } =
		{
			UserRole.Trader,
			UserRole.StatementsTrader,
		};

		public static bool IsManageable(this UserRole role)
		{
			return ManageableRoles.Contains(role);
		}

		public static bool IsManager(this UserRole role)
		{
			return role == UserRole.Manager || role == UserRole.SuperManager;
		}
        
		public static bool IsManagerOrAdmin(this UserRole role)
		{
			return IsManager(role) || role == UserRole.Administrator;
		}
	}
}
