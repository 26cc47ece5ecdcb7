/*
 * Decides whether a window type may be opened by reading its IsRestrictedTo attribute. Each
 * RestrictionRules value in the attribute is a flag mask. Every flag set in a mask must hold, and
 * the window is available when any mask holds. Single flags are checked against the current user's
 * role, the product from the authentication service, or the trading mode. Types without the
 * attribute are open to everyone.
 */
using System;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Framework.Manager.Restrictions
{
	public class WindowRestrictionManager : IWindowRestrictionManager
	{
		/// <summary>
		/// Flag values from EnumUtils.GetAllFlags, computed once and reused to split every mask
		/// into its single flags.
		/// </summary>
		static readonly RestrictionRules[] ruleTokens = EnumUtils.GetAllFlags<RestrictionRules>().ToArray();

		readonly IAuthenticationService authService;
		readonly ICurrentUserService currentUserService;
		readonly ITradingModeIdentity tradingModeIdentity;

		public WindowRestrictionManager(IAuthenticationService authService, ICurrentUserService currentUserService, ITradingModeIdentity tradingModeIdentity)
		{
			this.authService = authService;
			this.currentUserService = currentUserService;
			this.tradingModeIdentity = tradingModeIdentity;
		}

		public bool IsAvailable(Type windowType)
		{
			// Inherit is false, so an attribute on a base window class does not restrict derived
			// classes.
			var attributes = windowType.GetCustomAttributes(typeof(IsRestrictedToAttribute), false);
			if (attributes.Length == 0)
			{
				return true; // its for everyone
			}

			// this allows only first attribute
			return CheckAttribute((IsRestrictedToAttribute)attributes[0]);
		}

		bool CheckUserRole(UserRole role)
		{
			// A missing current user fails every role rule instead of throwing.
			var userInfo = currentUserService.FindCurrentUserSync();
			if (userInfo == null)
			{
				return false;
			}

			return userInfo.Role == role;
		}

		bool CheckProduct(Product product)
		{
			return authService.Product == product;
		}

		bool CheckTradingMode(TradingMode mode)
		{
			return tradingModeIdentity.TradingMode == mode;
		}

		bool CheckRule(RestrictionRules rule)
		{
			switch (rule)
			{
				case RestrictionRules.IsTrader: return CheckUserRole(UserRole.Trader);
				case RestrictionRules.IsStatementsTrader: return CheckUserRole(UserRole.StatementsTrader);
				// Both managers and super managers pass this rule.
				case RestrictionRules.IsManager: return CheckUserRole(UserRole.Manager) || CheckUserRole(UserRole.SuperManager);
				case RestrictionRules.IsChallenger: return CheckUserRole(UserRole.Challenger);
				case RestrictionRules.IsCommonTerminal: return CheckProduct(Product.Terminal);
				case RestrictionRules.IsDerbyTerminal: return CheckProduct(Product.TerminalDerby);
				case RestrictionRules.IsReal: return CheckTradingMode(TradingMode.RealMoney);
				case RestrictionRules.IsDemo: return CheckTradingMode(TradingMode.Simulation);
				default: throw new InvalidOperationException("Unsupported " + typeof(RestrictionRules) + " " + rule);
			}
		}

		bool CheckMask(RestrictionRules rules)
		{
			// Example: the mask IsTrader | IsReal passes only for a trader in real-money mode. A
			// flag without a case in CheckRule throws InvalidOperationException.
			return ruleTokens
				.Where((token) => rules.HasFlag(token))
				.All(CheckRule);
		}

		bool OrMasks(RestrictionRules[] rules)
		{
			return rules.Any(CheckMask);
		}

		bool CheckAttribute(IsRestrictedToAttribute attribute)
		{
			return OrMasks(attribute.Rules);
		}
	}
}
