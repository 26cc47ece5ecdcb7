using System;
using System.Linq;
using System.Reflection;

namespace Jalvivex.Common.Utils
{
	public static class Util
	{
		/// <summary>
		/// Checks the interfaces, the type itself, then each base class in turn. genericType must
		/// be an open definition such as typeof(List&lt;&gt;).
		/// </summary>
		public static bool IsAssignableToGenericType(this Type givenType, Type genericType)
		{
			foreach (var it in givenType.GetInterfaces())
			{
				if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
				{
					return true;
				}
			}

			if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
			{
				return true;
			}

			var baseType = givenType.BaseType;
			if (baseType == null)
			{
				return false;
			}

			return IsAssignableToGenericType(baseType, genericType);
		}

		/// <summary>
		/// The one non-generic method of that name, where generic overloads of it stand beside it.
		/// </summary>
		public static MethodInfo GetNonGenericMethod(this Type type, string name, BindingFlags bindingAttr)
		{
			return type.GetMethods(bindingAttr).Single(method => method.Name == name && !method.IsGenericMethodDefinition);
		}

		public static T Min<T>(this T a, T b) where T : IComparable
		{
			// On ties b is returned; the same holds for the two-argument Max.
			return a.CompareTo(b) < 0 ? a : b;
		}

		public static T Max<T>(this T a, T b) where T : IComparable
		{
			return a.CompareTo(b) > 0 ? a : b;
		}

		/// <summary>
		/// On ties the earliest maximum is kept. An empty array throws.
		/// </summary>
		public static T Max<T>(params T[] values) where T : IComparable
		{
			if (values.Length == 0)
			{
				throw new ArgumentException("You should specify at least one value", "values");
			}

			var max = values[0];
			var len = values.Length;
			for (int i = 1; i < len; i++)
			{
				if (max.CompareTo(values[i]) < 0)
				{
					max = values[i];
				}
			}

			return max;
		}

		/// <summary>
		/// Normalizes TimeSpan to current date from now but usually in the past.
		/// If time will be from future, change the date to yesterday.
		/// </summary>
		/// <param name="ts">Time span (0-24 hours, 0-1 limit for precision)</param>
		public static DateTime NormalizeTimeSpan(this TimeSpan ts, DateTime now)
		{
			var dt = now;

			// A time more than 60 minutes ahead of now is taken as yesterday's. With now at 10:00,
			// 11:30 gives yesterday 11:30, but 10:45 gives today 10:45.
			if ((ts - dt.TimeOfDay).TotalMinutes > 60)
			{
				dt = dt.AddDays(-1);
			}

			return dt.Date + ts;
		}

		/// <summary>
		/// Normalizes TimeSpan to current date from now but usually in the past.
		/// If time will be from future, change the date to yesterday.
		/// </summary>
		/// <param name="ts1">First time span (0-24 hours, 0-1 limit for precision)</param>
		/// <param name="ts2">Second time span (0-24 hours, 0-1 limit for precision)</param>
		public static DateTime? NormalizeTimeSpan(TimeSpan? ts1, TimeSpan? ts2, DateTime now)
		{
			if (ts1 == null)
			{
				return ts2 == null ? (DateTime?)null : NormalizeTimeSpan(ts2.Value, now);
			}

			// When both are present, the later of the two normalized times is returned.
			return ts2 == null ? NormalizeTimeSpan(ts1.Value, now) : Max(NormalizeTimeSpan(ts1.Value, now), NormalizeTimeSpan(ts2.Value, now));
		}

		public static int GetLevenshteinDistance(string a, string b)
		{
			// A null string counts as empty.
			if (string.IsNullOrEmpty(a))
			{
				if (string.IsNullOrEmpty(b))
				{
					return 0;
				}
				return b.Length;
			}

			if (string.IsNullOrEmpty(b))
			{
				return a.Length;
			}

			var lengthA = a.Length;
			var lengthB = b.Length;
			// Cell [i, j] holds the edit count between the first i chars of a and the first j of
			// b. For example, "kitten" and "sitting" give 3.
			var distance = new int[lengthA + 1, lengthB + 1];
			for (var i = 0; i <= distance.GetUpperBound(0); i++)
			{
				distance[i, 0] = i;
			}
			for (var j = 0; j <= distance.GetUpperBound(1); j++)
			{
				distance[0, j] = j;
			}

			for (var i = 1; i <= distance.GetUpperBound(0); i++)
			{
				for (var j = 1; j <= distance.GetUpperBound(1); j++)
				{
					// The substitution cost is 0 when the characters match and 1 otherwise.
					var cost = Convert.ToInt32(!(a[i - 1] == b[j - 1]));
					var min1 = distance[i - 1, j] + 1;
					var min2 = distance[i, j - 1] + 1;
					var min3 = distance[i - 1, j - 1] + cost;
					distance[i, j] = Math.Min(Math.Min(min1, min2), min3);
				}
			}
			return distance[distance.GetUpperBound(0), distance.GetUpperBound(1)];
		}
	}
}
