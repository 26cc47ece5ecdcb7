/*
 * Renders headers as "key:{v1,v2}" entries joined by ", ", for example "from:{a}, to:{b,c}"; a
 * null dictionary or a null value array prints "(null)".
 */
using System.Collections.Generic;
using System.Text;

namespace Jalvivex.Common.Transport.Bus
{
	public static class BusHeadersExtentions
	{
		public static string FormatToString(this IDictionary<string, string[]> headers)
		{
			if (headers == null)
			{
				return "(null)";
			}

			var sb = new StringBuilder("");
			foreach (var header in headers)
			{
				if (sb.Length > 0)
				{
					sb.Append(", ");
				}
				sb.Append(header.Key + ":{");
				var values = header.Value;
				sb.Append(values == null ? "(null)" : string.Join(",", values));
				sb.Append("}");
			}

			return sb.ToString();
		}
	}
}
