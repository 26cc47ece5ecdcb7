/*
 * Encodes the text with code page 1252 and decodes those bytes as code page 1251.
 */
using System.Text;

namespace Jalvivex.Common.Utils
{
	public static class StringsDecoder
	{
		private static readonly Encoding souceEncoding = Encoding.GetEncoding(1252);
		private static readonly Encoding destinationEncoding = Encoding.GetEncoding(1251);

		public static string Convert1252To1251(string input)
		{
			var byteArray = souceEncoding.GetBytes(input);
			return destinationEncoding.GetString(byteArray);
		}
	}
}
