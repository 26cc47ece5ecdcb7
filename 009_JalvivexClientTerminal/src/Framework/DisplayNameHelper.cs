/*
 * Resolves display names from the DisplayNames resources, keyed by
 * DisplayNameUtils.GetResourceKey. A type with no resource entry falls back to its own member
 * display name, completed by ComplementDisplayName. Enum values pass the same resource lookup to
 * DisplayNameUtils as a delegate.
 */
using Jalvivex.ClientTerminal.Properties;
using Jalvivex.Common.Utils;
using System;
using System.Reflection;

namespace Jalvivex.ClientTerminal.Framework {

	public static class DisplayNameHelper {

		public static string GetTypeDisplayName(Type type) {
			MemberInfo member = type;
			return DisplayNames.ResourceManager.GetString(DisplayNameUtils.GetResourceKey(member))
				?? DisplayNameUtils.ComplementDisplayName(member, DisplayNameUtils.GetMemberDisplayNameOrNull(member, true));
		}

		public static string GetEnumValueDisplayName(Enum value) {
			return DisplayNameUtils.GetEnumValueDisplayName(value, new Func<MemberInfo, string>(member => {
				return DisplayNames.ResourceManager.GetString(DisplayNameUtils.GetResourceKey(member));
			}));
		}
	}

}
