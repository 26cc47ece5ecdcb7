using System;
using System.ComponentModel;
using System.Reflection;

namespace Jalvivex.Common.Utils
{
	public static class DisplayNameUtils
	{

		/// <summary>
		/// Gets a resource key for a type or a member.
		/// </summary>
		/// <returns>
		/// For types, the fully qualified name of the type is returned (e.g. My.Namespace.Foo).
		/// For methods, the fully qualified name of the type is used, followed by two colons, followed by the 
		/// simple name of the member (e.g. My.Namespace.Foo::Bar).
		/// </returns>
		/// <exception cref="System.InvalidOperationException">memberInfo.DeclaringType is null (e.g. for MethodInfo objects created with Reflection.Emit)</exception>
		public static string GetResourceKey(MemberInfo memberInfo)
		{
			// Types are keyed by their own full name. Every other member kind needs a declaring
			// type to build the "Type::Member" form.
			switch (memberInfo.MemberType)
			{
				case MemberTypes.TypeInfo:
					return ((Type)memberInfo).FullName;

				default:
					if (memberInfo.DeclaringType == null)
					{
						throw new InvalidOperationException($"DeclaringType is null for {memberInfo.MemberType} {memberInfo.Name} ({memberInfo.Module.Name}).");
					}

					return $"{memberInfo.DeclaringType.FullName}::{memberInfo.Name}";
			}
		}

		/// <summary>
		/// Gets the display name for a class, method, field, property, or event.
		/// </summary>
		/// <returns>
		/// Returns the display name for the member or null if there isn't one.
		/// </returns>
		public static string GetMemberDisplayNameOrNull(MemberInfo memberInfo, bool inherit)
		{
			// DisplayNameAttribute wins. Because ComplementDisplayName falls back to the member
			// name, a present DisplayNameAttribute ends the lookup even when its text is null.
			// UniversalDisplayNameAttribute is read only when the first lookup finds no attribute.
			return SelectCustomAttribute(memberInfo, (DisplayNameAttribute a) => ComplementDisplayName(memberInfo, a.DisplayName), inherit, null)
				?? SelectCustomAttribute(memberInfo, (UniversalDisplayNameAttribute a) => ComplementDisplayName(memberInfo, a.DisplayName), inherit, null);
		}

		/// <summary>
		/// Only the first matching attribute is passed to func. The fallback is returned when none
		/// is applied.
		/// </summary>
		public static TResult SelectCustomAttribute<T, TResult>(MemberInfo memberInfo, Func<T, TResult> func, bool inherit, TResult fallback) where T : Attribute
		{
			var attributes = memberInfo.GetCustomAttributes(typeof(T), inherit);
			if (attributes.Length == 0)
			{
				return fallback;
			}
			return func((T)attributes[0]);
		}

		public static string ComplementDisplayName(MemberInfo memberInfo, string attributeValue)
		{
			return attributeValue ?? memberInfo.Name;
		}

		/// <summary>
		/// Enum members without a BrowsableAttribute count as browsable.
		/// </summary>
		public static bool IsEnumValueBrowsable(Enum value)
		{
			var memInfo = GetEnumMemberInfo(value);
			return memInfo == null || SelectCustomAttribute(memInfo, (BrowsableAttribute a) => a.Browsable, false, true);
		}

		private static MemberInfo GetEnumMemberInfo(Enum value)
		{
			var enumType = value.GetType();
			if (!enumType.IsEnum)
			{
				throw new InvalidOperationException("Value must be of an enumerated type (value type is " + enumType.FullName + ")");
			}

			// Looks the member up by its ToString name. A combined flags value ("A, B") or an
			// unnamed number has no such member and yields null.
			var members = enumType.GetMember(value.ToString());
			return members.Length > 0 ? members[0] : null;
		}

		public static string GetEnumValueDisplayName(this Enum value, Func<MemberInfo, string> getPreferredAlternativeDisplayName = null)
		{
			var memInfo = GetEnumMemberInfo(value);
			if (memInfo == null)
			{
				return null;
			}
			// Precedence is the caller's alternative name, then the attribute text, then the plain
			// member name.
			var alternativeDisplayName = getPreferredAlternativeDisplayName != null ? getPreferredAlternativeDisplayName(memInfo) : null;
			return alternativeDisplayName ?? ComplementDisplayName(memInfo, GetMemberDisplayNameOrNull(memInfo, false));
		}
	}
}
