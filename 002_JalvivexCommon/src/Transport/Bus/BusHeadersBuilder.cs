/*
 * Builds a header dictionary that maps each key to an array of values. Add appends to the array of
 * a repeated key instead of replacing it, and returns the builder for chaining. Build returns the
 * builder's own dictionary rather than a copy, so later Add calls still change it. The static
 * helpers make one-entry dictionaries for "from", "to" and "toPattern".
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus
{
	public class BusHeadersBuilder
	{
		private readonly Dictionary<string, string[]> headers = new Dictionary<string, string[]>();
		
		public BusHeadersBuilder Add(string key, string value)
		{
			string[] values;

			// Repeated keys accumulate: Add("to","x").Add("to","y") gives to:["x","y"], which
			// BusPredicates.GetHeader then treats as absent because it needs exactly one value.
			if(headers.TryGetValue(key, out values))
				headers[key] = AddValueToArray(values, value);
			else
				headers[key] = new[] { value };

			return this;
		}

		/// <summary>
		/// Arrays have a fixed length, so each append allocates length+1 and copies: ["a","b"] plus
		/// "c" gives ["a","b","c"].
		/// </summary>
		private static string[] AddValueToArray(string[] values, string value)
		{
			var length = values.Length;
			var result = new string[length + 1];
			values.CopyTo(result, 0);
			result[length] = value;
			return result;
		}

		public Dictionary<string, string[]> Build()
		{
			return headers;
		}

		public static Dictionary<string, string[]> FromHeader(string channel)
		{
			return new BusHeadersBuilder().Add("from", channel).Build();
		}

		public static Dictionary<string, string[]> ToHeader(string channel)
		{
			return new BusHeadersBuilder().Add("to", channel).Build();
		}

		public static Dictionary<string, string[]> ToPatternHeader(string channel)
		{
			return new BusHeadersBuilder().Add("toPattern", channel).Build();
		}
	}
}
