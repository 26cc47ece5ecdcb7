/*
 * Marks a window class with one or more RestrictionRules masks; WindowRestrictionManager makes the
 * class available when any one mask is fully met.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Restrictions
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class IsRestrictedToAttribute : Attribute
	{
		readonly RestrictionRules[] rules;

		public IsRestrictedToAttribute(params RestrictionRules[] rules)
		{
			// With no masks, the manager's any-of check could never pass, so construction fails
			// instead.
			if (rules.Length < 1)
			{
				throw new ArgumentException("Rules set can't be empty", nameof(rules));
			}

			this.rules = rules;
		}


		public RestrictionRules[] Rules => rules;
	}
}
