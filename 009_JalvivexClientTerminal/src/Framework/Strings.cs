/*
 * Translates UI text from the TStrings resources. T looks up a key derived from the message, falls
 * back to the message itself, and can then apply string.Format. TConst unwraps text written as
 * T(...). TMessage translates a LocalizedString and first swaps arguments that have resource keys
 * for their DisplayNames entries. Declense picks a word form for a count.
 */
using Jalvivex.ClientTerminal.Properties;
using Jalvivex.Common.Utils;
using System;

namespace Jalvivex.ClientTerminal.Framework {
	public static class Strings {

		public static string T(string message) {
			return TStrings.ResourceManager.GetString(StringsTUtils.GetResourceKey(message)) ?? message;
		}

		public static string T(string format, params object[] args) {
			return string.Format(T(format), args);
		}

		public static string TConst(string tconst) {
			// "T(abc)" passes the check and becomes T("abc"), because Substring(2, Length-3) drops
			// the leading "T(" and the trailing ")".
			if ((tconst[0] != 'T') || (tconst[1] != '(') || (tconst[tconst.Length - 1] != ')')) {
				throw new ArgumentException("invalid TConst " + tconst, nameof(tconst));
			}
			return T(tconst.Substring(2, tconst.Length - 3));
		}

		public static string ToLocalized(this LocalizedString message) {
			return TMessage(message);
		}

		public static string TMessage(LocalizedString message) {
			if ((message == null) || (message.Format == null)) {
				return null;
			}
			// With no arguments, the format is translated but not passed to string.Format, so any
			// braces stay as written.
			if ((message.Arguments == null) || (message.Arguments.Length == 0)) {
				return T(message.Format);
			}
			if (message.ResourceKeys == null) {
				return T(message.Format, message.Arguments);
			}
			// Works on a copy so the message's own argument array is left as it was.
			// ResourceKeys[i] pairs with Arguments[i]. A null key or a missing resource keeps the
			// original argument.
			var arguments = new object[message.Arguments.Length];
			Array.Copy(message.Arguments, arguments, message.Arguments.Length);
			for (int i = 0; i < message.ResourceKeys.Length; i++) {
				if (message.ResourceKeys[i] != null) {
					string resource = DisplayNames.ResourceManager.GetString((string)message.ResourceKeys[i]);
					if (resource != null) {
						arguments[i] = resource;
					}
				}
			}
			return T(message.Format, arguments);
		}

		/// <summary>
		/// Picks a form from the last digits: a final 1 gives nominative, 2–4 gives singular,
		/// anything else plural, and a tens digit of 1 always gives plural. So 21 is nominative,
		/// 104 is singular, and 12 and 113 are plural.
		/// </summary>
		public static string Declense(this long num, string nominative, string singular, string plural) {
			if ((num > 10) && (((num % 100) / 10) == 1)) {
				return plural;
			}
			switch (num % 10) {
				case 1:
					return nominative;
				case 2:
				case 3:
				case 4:
					return singular;
				default:
					return plural;
			}
		}
	}

}
