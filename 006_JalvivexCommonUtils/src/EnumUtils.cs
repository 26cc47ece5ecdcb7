/*
 * Reflects over enum types: GetAllFlags yields only the single-bit members of a [Flags] enum, and
 * AllExceptDefault yields every value except default(T).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Common.Utils
{
	public static class EnumUtils
	{
		public static IEnumerable<T> GetAllFlags<T>()
		{
			var type = typeof(T);
			var attributes = type.GetCustomAttributes(typeof(FlagsAttribute), false);
			if (attributes.Length == 0)
			{
				throw new ArgumentException($"Type {type.Name} is not marked with [Flags] attribute.");
			}

			// Enum.GetValues returns values sorted by unsigned magnitude, so fl only grows and a
			// value is yielded only when it equals a power of two; for values 0, 1, 2, 3, 4 this
			// yields 1, 2 and 4, and zero is never yielded.
			ulong fl = 1;
			var items = Enum.GetValues(type);
			foreach (var item in items)
			{
				var val = ConvertToUInt64(item);
				while (fl < val)
				{
					fl <<= 1;
				}

				if (fl == val)
				{
					yield return (T)item;
				}
			}
		}

		public static IEnumerable<T> AllExceptDefault<T>() where T : struct
		{
			var defaultItem = default(T);
			return Enum.GetValues(typeof(T))
				  .Cast<T>()
				  .Where(trigger => !defaultItem.Equals(trigger));
		}

		private static ulong ConvertToUInt64(object enumValue)
		{
			// Convert.ChangeType goes through the enum's IConvertible, so any underlying integer
			// type is compared as ulong.
			return (ulong)Convert.ChangeType(enumValue, typeof(ulong));
		}
	}
}
